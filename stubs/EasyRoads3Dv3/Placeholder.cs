// Stand-in for the namespace EasyRoads3Dv3: src names it in a `using` only and uses nothing from it. A namespace
// without types does not exist in C#, so this small internal placeholder type declares it.
namespace EasyRoads3Dv3
{
    internal static class EasyRoadsPlaceholder
    {
    }
}
