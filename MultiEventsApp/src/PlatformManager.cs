namespace MultiEventsApp
{
    /// <summary>
    /// Forwards platform calls to the injected IPlatform, as ParseApiManager does for IParseAPI.
    /// </summary>
    public class PlatformManager
    {
        IPlatform platformObject;

        public PlatformManager(IPlatform platform)
        {
            this.platformObject = platform;
        }

        public void TrackEvent(string eventName)
        {
            platformObject.TrackEvent(eventName);
        }
    }
}
