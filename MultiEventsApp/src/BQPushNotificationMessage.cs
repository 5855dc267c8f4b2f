namespace MultiEventsApp
{
    /// <summary>
    /// A push notification's text as received by the device.
    /// </summary>
    public class BQPushNotificationMessage
    {
        public string Text { get; set; }
    }
}
