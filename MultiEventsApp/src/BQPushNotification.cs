using System;

namespace MultiEventsApp
{
    /// <summary>
    /// Observer of native push notifications: each message is handed to the page it was made with.
    /// </summary>
    public class BQPushNotification : BQListioner
    {
        string name;
        BQAccommodationHomePageCR page;

        public BQPushNotification(string name, BQAccommodationHomePageCR page)
        {
            this.name = name;
            this.page = page;
        }

        public void OnNext(BQPushNotificationMessage value)
        {
            page.reloadData(value);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception e)
        {
        }
    }
}
