/*
 * Collects the third registration step's dietary choice, emergency contact and three opt-in flags,
 * then submits the user built up in Common.newUser to the backend. The constructor fills the
 * picker and wires tap gestures that flip the three bool fields and swap the checkbox images. It
 * also logs a screen-view event. OnbtnRegisterClicked validates the inputs, attaches a
 * BQUserInformation to the shared user, and runs three dependent saves in order: the user, then
 * its function record, then its information record. Only when all three return "Success" does the
 * app's main page switch to the success screen.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQRegistrationStepThree : ContentPage
	{
		/// <summary>
		/// Display strings for the picker. Their order matters, because the picker and register
		/// handlers treat index 8 ("Other") as the free-text case.
		/// </summary>
		List<string> dietaryOptions = new List<string>();

		/// <summary>
		/// Checkbox states start false, which matches the unticked images set in the constructor.
		/// The register handler copies all three into BQUserInformation, but only isAgreeTnC is
		/// required to submit.
		/// </summary>
		bool isAgreeTnC;
		bool isAgreeRecentlyPromo;
		bool isAgreeNew;

		public BQRegistrationStepThree ()
		{
			InitializeComponent ();

			NavigationPage.SetHasNavigationBar (this, false);
			this.BackgroundColor = Color.FromHex ("#ededed");
			NavigationPage.SetTitleIcon (this, Constants.NAV_IMAGE);
			TapGestureRecognizer tapGesture = new TapGestureRecognizer ();
			tapGesture.Tapped += (sender, e) => {
				// Tapping the action bar pops this page off the navigation stack.
				Navigation.PopAsync();
			};
			stackLayoutActionBar.GestureRecognizers.Add (tapGesture);

			dietaryOptions.Add ("None");
			dietaryOptions.Add ("Vegetarian");
			dietaryOptions.Add ("Vegan");
			dietaryOptions.Add ("Gluten free");
			dietaryOptions.Add ("Lactose free");
			dietaryOptions.Add ("Dairy free");
			dietaryOptions.Add ("Halal");
			dietaryOptions.Add ("Kosher");
			dietaryOptions.Add ("Other");

			IndustryTypePicker1.SelectedIndexChanged += OnPickerSelectedIndexChanged;
			foreach (string item in dietaryOptions) {
				IndustryTypePicker1.Items.Add (item);
			}
			// Selecting index 0 ("None") here means the register handler sees a real option even
			// if the user never opens the picker. The change also runs the handler wired above,
			// which hides the Other field.
			IndustryTypePicker1.SelectedIndex = 0;

			btnRegister.Clicked += OnbtnRegisterClicked;

			btnCheckBox1.Source = Constants.UNCHECK_IMAGE;
			btnCheckBox2.Source = Constants.UNCHECK_IMAGE;
			btnCheckBox3.Source = Constants.UNCHECK_IMAGE;

			TapGestureRecognizer tapTnCRecogniser = new TapGestureRecognizer ();
			tapTnCRecogniser.Tapped  += (s, e) => {
				// Pushing the terms page on top keeps this page and its entries on the stack, so
				// returning from it loses nothing.
				Navigation.PushAsync (new BQTermAndConditions());
			};

			var formatstringTnC = new FormattedString();
			formatstringTnC.Spans.Add(new Span { Text = "terms and conditions", ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform("Arial - BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform(17, 17, 21), FontAttributes = FontAttributes.Bold });


			lblTnC.FormattedText = formatstringTnC;
			stackLayoutTnC.GestureRecognizers.Add (tapTnCRecogniser);

			TapGestureRecognizer tapGesture1 = new TapGestureRecognizer ();
			tapGesture1.Tapped += (sender, e) => {
				// Each tap flips the flag and then picks the image from the new value, so the flag
				// and the image stay in step.
				isAgreeNew = !isAgreeNew;
				btnCheckBox1.Source = ( isAgreeNew ? Constants.CHECK_IMAGE : Constants.UNCHECK_IMAGE);
			};
			TapGestureRecognizer tapGesture2 = new TapGestureRecognizer ();
			tapGesture2.Tapped += (sender, e) => {
				isAgreeRecentlyPromo = !isAgreeRecentlyPromo;
				btnCheckBox2.Source = ( isAgreeRecentlyPromo ? Constants.CHECK_IMAGE : Constants.UNCHECK_IMAGE);
			};
			TapGestureRecognizer tapGesture3 = new TapGestureRecognizer ();
			tapGesture3.Tapped += (sender, e) => {
				isAgreeTnC = !isAgreeTnC;
				btnCheckBox3.Source = ( isAgreeTnC ? Constants.CHECK_IMAGE : Constants.UNCHECK_IMAGE);
			};

			btnCheckBox1.GestureRecognizers.Add (tapGesture1);
			btnCheckBox2.GestureRecognizers.Add (tapGesture2);
			btnCheckBox3.GestureRecognizers.Add (tapGesture3);

			// Register the Screen for Analytics	
			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_RegistrationStep3Screen);
		}

		private async void OnbtnRegisterClicked(object sender, EventArgs e)
		{
			stackLayoutError.IsVisible = false;

			// Disabling the button and the whole content blocks a second tap while the awaits
			// below are pending. Every exit path turns them back on.
			btnRegister.IsEnabled = false;
			activityIndicaor.IsVisible = true;
			this.Content.IsEnabled = false;

			// The user object shared across registration steps. The saves below read its ID,
			// EmployeeNumber and userFunction.
			var currentUser = Common.newUser;

			BQUserInformation user_Info = null;

			bool doSubmitServerCall = false;

			int selectedIndex = IndustryTypePicker1.SelectedIndex;
			string dietaryRequirement = "";
			// Maps the picker to a string. Index 8 takes the Other text box, 0 to 7 take the item
			// text (index 2 gives "Vegan"), and -1 (nothing selected) leaves the empty string.
			if (selectedIndex < 9) {
				if (selectedIndex == 8) {
					dietaryRequirement = txtfldother.Text;
				} else if (selectedIndex != -1) {
					dietaryRequirement = IndustryTypePicker1.Items [IndustryTypePicker1.SelectedIndex];
				}
			}

			// The checks run contact number, then name, then terms. The first missing one sets the
			// error text and leaves doSubmitServerCall false, so no server call is made.
			if (! string.IsNullOrEmpty (txtfldContactNumber.Text)) {
				if (! string.IsNullOrEmpty (txtfldContactName.Text)) {
					if (isAgreeTnC) {
						user_Info = new BQUserInformation ();
						user_Info.DietryRequirements = dietaryRequirement;
						user_Info.EmergencyContactName = txtfldContactName.Text;
						user_Info.EmergencyContactNumber = txtfldContactNumber.Text;
						user_Info.IsNew = isAgreeNew;
						user_Info.IsRecentlyPromoted = isAgreeRecentlyPromo;
						user_Info.TermsAndConditions = isAgreeTnC;

						currentUser.userInformation = user_Info;

						doSubmitServerCall = true;

					} else {
						stackLayoutError.IsVisible = true;
						lblError.Text = Constants.ALERT_MESSAGE_TNC_MANDATORY;
					}
				} else {
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
				}
			} else {
				stackLayoutError.IsVisible = true;
				lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
			}

			if (doSubmitServerCall) {
				bool callSuccess = false;

				// The three saves run strictly in sequence, each only after the previous one
				// returned "Success". The function and information records are stamped with
				// currentUser.ID, read after registration returns.
				var registerResult = await App.ParseApiManagerObject.RegisterUserAsync (currentUser);
				if (registerResult == "Success") {
					var user_Func = currentUser.userFunction;
					user_Func.UserID = currentUser.ID;
					var saveFunctionResult = await App.ParseApiManagerObject.SaveUserFunctionAsync (user_Func);
					if (saveFunctionResult.Equals ("Success")) {
						user_Info.UserID = currentUser.ID;
						user_Info.EmployeeNumber = currentUser.EmployeeNumber;
						var saveInformationResult = await App.ParseApiManagerObject.SaveUserInformationAsync (user_Info);
						if (saveInformationResult.Equals ("Success")) {
							callSuccess = true;
						}
					}
				}

				// A non-"Success" result at any step only re-enables the form so Register can be
				// tapped again. stackLayoutError stays hidden, as set at the top.
				if (callSuccess) {
					activityIndicaor.IsVisible = false;
					this.Content.IsEnabled = true;
					btnRegister.IsEnabled = true;
					var registerSuccessfulPage = new BQRegistrationSuccessful ();
					// Replacing MainPage with a new NavigationPage discards the registration
					// pages' back stack, so Back cannot return here.
					Application.Current.MainPage = new NavigationPage (registerSuccessfulPage) { BarBackgroundColor = Color.FromHex ("#3C3C3C"), BarTextColor = Color.White };
				} else {
					activityIndicaor.IsVisible = false;
					this.Content.IsEnabled = true;
					btnRegister.IsEnabled = true;
				}
			} else {
				activityIndicaor.IsVisible = false;
				this.Content.IsEnabled = true;
				btnRegister.IsEnabled = true;
			}
		}

		/// <summary>
		/// Button-based toggle for isAgreeNew: it flips the flag and sets the sender's Image to
		/// match. The sender must be a Button, or the cast throws.
		/// </summary>
		void OnbtnCheckBox1Clicked(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			if (isAgreeNew) {
				isAgreeNew = false;
				btn.Image = Constants.UNCHECK_IMAGE;
			} else {
				isAgreeNew = true;
				btn.Image = Constants.CHECK_IMAGE;
			}
		}

		/// <summary>
		/// Same toggle pattern as above, applied to isAgreeRecentlyPromo.
		/// </summary>
		void OnbtnCheckBox2Clicked(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			if (isAgreeRecentlyPromo) {
				isAgreeRecentlyPromo = false;
				btn.Image = Constants.UNCHECK_IMAGE;
			} else {
				isAgreeRecentlyPromo = true;
				btn.Image = Constants.CHECK_IMAGE;
			}
		}

		/// <summary>
		/// Same toggle pattern, applied to isAgreeTnC, the flag the register handler requires.
		/// </summary>
		void OnbtnCheckBox3Clicked(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			if (isAgreeTnC) {
				isAgreeTnC = false;
				btn.Image = Constants.UNCHECK_IMAGE;
			} else {
				isAgreeTnC = true;
				btn.Image = Constants.CHECK_IMAGE;
			}
		}

		/// <summary>
		/// Sets the button's image to the opposite of selected: true shows the unchecked image,
		/// false shows the checked one.
		/// </summary>
		public void selectButton(Button button, bool selected)
		{
			if (selected) {
				selected = false;
				button.Image = Constants.UNCHECK_IMAGE;
			} else {
				selected = true;
				button.Image = Constants.CHECK_IMAGE;
			}
		}

		void OnPickerSelectedIndexChanged (object sender, EventArgs args)
		{
			var selectedIndex =((Picker)sender).SelectedIndex;
			// Index 8 is "Other". Its text box is shown only then, and the register handler reads
			// it only for that index.
			if (selectedIndex == 8) {
				otherStackLayout.IsVisible = true;
			} else {
				otherStackLayout.IsVisible = false;
			}
		}
	}
}
