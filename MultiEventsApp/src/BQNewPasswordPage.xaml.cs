/*
 * Sets a new password for the account in Helpers.Settings.Username, then logs in with it and
 * replaces the app's root page. Checks write one shared error message, and later checks overwrite
 * earlier ones. Once they pass, it clears IsTempPassGenerated, changes the password, blanks the
 * server-side temporary password and logs in again. The change result and the returned user ID
 * decide between an error and the home page.
 */
using System;

using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQNewPasswordPage : ContentPage
	{
		public BQNewPasswordPage()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);

			btnUpdatePassword.Clicked += OnbtnUpdatePasswordClicked;

			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_NewPasswordScreen);

		}

		private async void OnbtnUpdatePasswordClicked(object sender, EventArgs e)
		{
			stackLayoutError.IsVisible = false;

			var error_message = "";

			// An empty Entry can have null Text; mapping it to "" keeps the Length checks from
			// throwing.
			string newPassword = txtNewPassword.Text == null ? "" : txtNewPassword.Text;
			string confirmPassword = txtConfirmNewPassword.Text == null ? "" : txtConfirmNewPassword.Text;

			if (newPassword.Length > 0 && confirmPassword.Length > 0) {
				if (!newPassword.Equals(confirmPassword, StringComparison.Ordinal)) {
					error_message = Constants.ALERT_MESSAGE_NOT_MATCH_PASSWORD_CONFIRM_PASSWORD;
				}
				// Later checks win: with mismatched passwords while offline, only the internet
				// message is shown.
				if (!Common.isPasswordValid(txtNewPassword)) {
					error_message = Constants.ALERT_MESSAGE_PASSWORD_VALIDATION;
				}
				if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {
					error_message = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
				}
			} else {
				error_message = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
			}

			if (error_message != "") {
				stackLayoutError.IsVisible = true;
				lblError.Text = error_message;
				return;
			}

			activityIndicaor.IsVisible = true;
			// Cleared before the server calls, so it stays cleared even if the update below fails.
			Helpers.Settings.IsTempPassGenerated = false;

			//changePassword
			var isPasswordUpdated = await App.ParseApiManagerObject.ChangePasswordAsync (Helpers.Settings.Username, txtNewPassword.Text);

			//removeTempPasswordFromParse
			await Helpers.RestApi.SetParseUserTempPassword (Helpers.Settings.UserID, "");

			//logIn with new password
			var userID = await App.ParseApiManagerObject.LoginAsync (Helpers.Settings.Username, txtNewPassword.Text);

			activityIndicaor.IsVisible = false;

			// Only the password change and the login decide success; the temp-password reset
			// result is not checked.
			if (!isPasswordUpdated || userID == "") {
				stackLayoutError.IsVisible = true;
				lblError.Text = Constants.ALERT_MESSAGE_ERR_UPDATING_PASS;
			} else {
				Helpers.Settings.UserID = userID;
				// Replacing MainPage drops the navigation stack, so Back cannot return to the
				// reset screens.
				Application.Current.MainPage = new NavigationPage(new BQAccommodationHomePageCR()) {
					BarBackgroundColor = Color.FromHex("#3C3C3C"),
					BarTextColor = Color.White
				};
			}
		}
	}
}
