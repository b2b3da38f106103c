// Stand-in for the namespace RoboRyanTron.Unite2017.Events: src names it in a `using` only and uses nothing from it. A namespace
// without types does not exist in C#, so this small internal placeholder type declares it.
namespace RoboRyanTron.Unite2017.Events
{
    internal static class UniteEventsPlaceholder
    {
    }
}
