/*
 * Collects an email address for a password reset and, if every check passes, sends a temporary
 * password and opens BQForgotPasswordPage. The send handler runs its checks in a fixed order:
 * non-empty, regex format, connectivity, then registered address. Each failure hides the spinner,
 * re-enables the button and shows its own message. On success it stores the address in
 * Common.newUser, creating the user if needed, and sets Helpers.Settings.IsTempPassGenerated.
 * Tapping the action bar pops back to the previous page.
 */
using System;
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQForgotPasswordRequestPage : ContentPage
	{
		public BQForgotPasswordRequestPage()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);
			NavigationPage.SetTitleIcon(this, Constants.NAV_IMAGE); 

			btnSendTempPassword.BackgroundColor = Color.FromRgb (253, 103, 32);
			btnSendTempPassword.TextColor = Color.White;

			// Tapping anywhere on the action bar acts as the back button.
			var tapNavImage = new TapGestureRecognizer();
			tapNavImage.Tapped += (sender, e) => {
				this.Navigation.PopAsync();
			};
			stackLayoutActionBar.GestureRecognizers.Add(tapNavImage);

			btnSendTempPassword.Clicked += OnbtnSendTempPasswordClicked;

			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_ForgotPasswordRequestScreen);
		}

		/// <summary>
		/// Used to stop a second tap from starting another request while the first is still
		/// awaited.
		/// </summary>
		public void toggleControlState (bool state)
		{
			btnSendTempPassword.IsEnabled = state;
		}

		private async void OnbtnSendTempPasswordClicked(object sender, EventArgs e)
		{
			activityIndicaor.IsVisible = true;
			stackLayoutError.IsVisible = false;

			toggleControlState (false);

			if (!String.IsNullOrEmpty (txtfldEmailAddress.Text)) {
				if (isEmailValid (txtfldEmailAddress)) {
					if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {
						bool result = await App.ParseApiManagerObject.IsEmailAlreadyRegisteredAsync (txtfldEmailAddress.Text);

						if (result) {
							// Read before the send; null means no shared user exists yet and one
							// must be created below.
							var myUser = Common.newUser;

							await App.ParseApiManagerObject.SendTemporaryPasswordAsync (txtfldEmailAddress.Text);

							if (myUser == null) {
								// The next page reads ForgotEmailAddress from this shared user, so
								// it must be set before the push.
								Common.newUser = new BQUser ();
								myUser = Common.newUser;
								myUser.ForgotEmailAddress = txtfldEmailAddress.Text;
							} else {
								myUser.ForgotEmailAddress = txtfldEmailAddress.Text;
							}
							Helpers.Settings.IsTempPassGenerated = true;

							activityIndicaor.IsVisible = false;
							// Re-enabled before navigating so the button works again if the user
							// comes back to this page.
							toggleControlState (true);

							await this.Navigation.PushAsync (new BQForgotPasswordPage ());
						} else {
							toggleControlState (true);
							activityIndicaor.IsVisible = false;
							stackLayoutError.IsVisible = true;
							lblError.Text = Constants.ALERT_MESSAGE_EMAIL_NOT_REGISTERED;
						}
					} else {
						activityIndicaor.IsVisible = false;
						stackLayoutError.IsVisible = true;
						toggleControlState (true);
						lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
					}
				} else {
					activityIndicaor.IsVisible = false;
					stackLayoutError.IsVisible = true;
					toggleControlState (true);
					lblError.Text = Constants.ALERT_MESSAGE_INVALID_EMAIL;
				}
			} else {
				activityIndicaor.IsVisible = false;
				stackLayoutError.IsVisible = true;
				toggleControlState (true);
				lblError.Text = Constants.ALERT_MESSAGE_EMAIL;
			}
		}

		private bool isEmailValid(Entry txtFld){
			string inputEmail = txtFld.Text;
			Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
			Match match = regex.Match(inputEmail);
			if (match.Success)
				return true;
			else
				return false;
		}
	}
}
