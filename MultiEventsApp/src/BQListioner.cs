/*
 * Callback contract for push-notification messages, plus completion and error signals.
 */
using System;
using Xamarin.Forms;


namespace MultiEventsApp
{
    public interface BQListioner
    {
        void OnNext(BQPushNotificationMessage value);
        void OnCompleted();
        void OnError(Exception e);
    }
}
