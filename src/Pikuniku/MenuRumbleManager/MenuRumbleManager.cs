/*
 * Zipline imports this namespace without using anything from it; this placeholder only makes the
 * namespace exist.
 */
namespace Pikuniku.MenuRumbleManager
{
    internal static class MenuRumbleManager
    {
    }
}
