/*
 * Where an EventScript is: not started (the default), running, or done.
 */
namespace Pikuniku.Event
{
    public enum EventState
    {
        NOT_STARTED,
        IN_PROGRESS,
        COMPLETED
    }
}
