using Android.Content;
using Gcm.Client;

namespace MultiEventsApp.Droid
{
	/// <summary>
	/// Receives GCM messages for the app and hands them to PushHandlerService.
	/// </summary>
	public class PushHandlerBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
	{
		// The GCM sender (project number) that may send to this app.
		public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
	}

	/// <summary>
	/// Passes each push message's text to the observer that the current page attached to
	/// ParseApiManager.
	/// </summary>
	public class PushHandlerService : GcmServiceBase
	{
		public PushHandlerService() : base(PushHandlerBroadcastReceiver.SENDER_IDS)
		{
		}

		protected override void OnMessage(Context context, Intent intent)
		{
			var observer = App.ParseApiManagerObject.notificationObserver;
			if (observer != null)
			{
				observer.OnNext(new BQPushNotificationMessage { Text = intent.GetStringExtra("message") });
			}
		}

		protected override void OnRegistered(Context context, string registrationId)
		{
		}

		protected override void OnUnRegistered(Context context, string registrationId)
		{
		}

		protected override void OnError(Context context, string errorId)
		{
		}
	}
}
