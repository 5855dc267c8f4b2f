/*
 * Shows confirmation that a temporary password was sent to the address held in
 * Common.newUser.ForgotEmailAddress, and lets the user ask for it again or go on to log in. The
 * constructor builds the message label from three styled spans, wires the two buttons and records
 * a screen-view event. The resend handler checks connectivity, then confirms the address is
 * registered before sending, and reports every outcome in the same error area.
 * BQForgotPasswordRequestPage fills that shared address before pushing this page.
 */
using System;

using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQForgotPasswordPage : ContentPage
	{
		public BQForgotPasswordPage()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);

			var emailText = string.Format ("{0}.", Common.newUser.ForgotEmailAddress);

			FormattedString formattedString = new FormattedString ();
			// Device.OnPlatform takes values in iOS, Android, Windows Phone order; the middle span
			// uses a larger size (21 against 17 on iOS and Android) and bold font so the address
			// stands out.
			formattedString.Spans.Add(new Span { Text = "We have sent a temporary password to ", ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"), FontSize = Device.OnPlatform<int>(17, 17, 21) });
			formattedString.Spans.Add(new Span { Text = emailText, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>("Arial-BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform<int>(21, 21, 25) });
			formattedString.Spans.Add(new Span { Text = "You should receive this in a few minutes. If you still haven’t received an email, please tap the re-send button below. ", ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"), FontSize = Device.OnPlatform<int>(17, 17, 21) });
			lblTitle.FormattedText = formattedString;

			btnResendTempPassword.Clicked += OnbtnResendTempPasswordClicked;

			btnLogIn.Clicked += OnbtnLogInClicked;

			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_ForgotPasswordScreen);
		}

		private async void OnbtnResendTempPasswordClicked(object sender, EventArgs e)
		{
			activityIndicaor.IsVisible = true;
			// Hides the previous message so only the result of this attempt is shown.
			stackLayoutError.IsVisible = false;
			if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {
				bool result = await App.ParseApiManagerObject.IsEmailAlreadyRegisteredAsync (Common.newUser.ForgotEmailAddress);
				if (result) {
					await App.ParseApiManagerObject.SendTemporaryPasswordAsync (Common.newUser.ForgotEmailAddress);
					// Same flag that BQNewPasswordPage clears once a new password is saved.
					Helpers.Settings.IsTempPassGenerated = true;
					activityIndicaor.IsVisible = false;
					// The error area also carries the success message, so it is made visible here
					// too.
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_TEMP_PASSWORD_SENT;
				} else {
					activityIndicaor.IsVisible = false;
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_EMAIL_NOT_REGISTERED;
				}

			} else {
				activityIndicaor.IsVisible = false;
				stackLayoutError.IsVisible = true;
				lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
			}

		}

		private void OnbtnLogInClicked(object sender, EventArgs e)
		{
			// Pushes a fresh login page on top instead of popping, so this page stays on the
			// stack.
			this.Navigation.PushAsync(new BQLoginPage());
		}
	}

}
