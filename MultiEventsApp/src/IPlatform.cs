/*
 * Platform hook that tracks a named event given as a string.
 */
namespace MultiEventsApp
{
    public interface IPlatform
    {
        void TrackEvent(string eventName);
    }
}
