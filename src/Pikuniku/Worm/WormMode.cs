/*
 * How an OldWorm runs along its path: Loop wraps round from the end to the start, PingPong goes back
 * and forth between them.
 */
namespace Pikuniku.Worm
{
    public enum WormMode
    {
        Loop,
        PingPong
    }
}
