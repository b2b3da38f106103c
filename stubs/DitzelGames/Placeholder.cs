// Stand-in for the namespace DitzelGames.FastIK: src names it in a `using` only and uses nothing from it. A namespace
// without types does not exist in C#, so this small internal placeholder type declares it.
namespace DitzelGames.FastIK
{
    internal static class FastIKPlaceholder
    {
    }
}
