namespace MultiEventsApp
{
    /// <summary>
    /// An in-app alert and its delivery state for one user. isMessageDelivered is 0 until the alert
    /// has been shown, then 1.
    /// </summary>
    public class BQPushMessage
    {
        public string message { get; set; }

        public string messageId { get; set; }

        public string applicationId { get; set; }

        public int isMessageDelivered { get; set; }

        public string message_user_Id { get; set; }
    }
}
