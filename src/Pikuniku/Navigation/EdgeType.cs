/*
 * How an NPC crosses an Edge of the navigation graph.
 */
namespace Pikuniku.Navigation
{
    public enum EdgeType
    {
        Walk,
        Jump,
        Fall,
        Zipline,
        Trampoline,
        Swim
    }
}
