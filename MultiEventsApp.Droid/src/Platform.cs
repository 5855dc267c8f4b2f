using HockeyApp.Android.Metrics;

namespace MultiEventsApp.Droid
{
	/// <summary>
	/// Android's side of IPlatform: analytics events go to HockeyApp's metrics.
	/// </summary>
	public class Platform : IPlatform
	{
		static Platform platformInstance = new Platform();

		public static Platform Default
		{
			get { return platformInstance; }
		}

		protected Platform()
		{
		}

		public void TrackEvent(string eventName)
		{
			MetricsManager.TrackEvent(eventName);
		}
	}
}
