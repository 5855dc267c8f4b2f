using System;

using Xamarin.Forms;

namespace MultiEventsApp
{
	/// <summary>
	/// Shows the conference's terms and conditions, opened from the last registration step. The
	/// navigation bar stays visible so the user can go back to registration.
	/// </summary>
	public partial class BQTermAndConditions : ContentPage
	{
		public BQTermAndConditions ()
		{
			InitializeComponent ();

			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_TnCScreen);
		}
	}
}
