/*
 * Drives the login screen: the constructor prefills the credential fields from Constants, wires
 * the login, register and forgot-password handlers and records a screen event. A login click
 * validates input in stages, then asks App.ParseApiManagerObject for a user ID and interprets the
 * returned string. Error text goes into stackLayoutError and lblError, while the page content
 * stays disabled and activityIndicaor stays shown until the checks end. On success the name and ID
 * are saved in Helpers.Settings and the app's main page is replaced. Helper methods build layouts
 * that overlay a running spinner on given content.
 */
using System;
using Xamarin.Forms;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;

using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
	public partial class BQLoginPage : ContentPage
    {
        public BQLoginPage()
        {
            InitializeComponent();

            txtfldEmailAddress.Text = Constants.Username;
            txtfldPassword.Text = Constants.Password;

            btnLogin.Clicked += OnbtnLogInClicked;
            btnRegister.Clicked += OnbtnRegisterClicked;

            // Add Tap recognizer to the forgot password label
            var forgotPasswordTapGestureRecognizer = new TapGestureRecognizer();
            btnForgotPassword.BackgroundColor = Color.Transparent;
            btnForgotPassword.GestureRecognizers.Add(forgotPasswordTapGestureRecognizer);
            forgotPasswordTapGestureRecognizer.Tapped += OnbtnForgotPasswordClicked;
            App.PlatformManagerObject.TrackEvent(Constants.CustomEvent_LoginScreen);
            
        }

      

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        protected ActivityIndicator CreateLoadingIndicator()
        {
            return new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Scale = 2,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
        }

        /// <summary>
        /// Puts the content at the layout's top-left and positions the spinner from the parent's
        /// size; for a 400 by 600 parent the indicator's origin is (184, 284), 16 units left of and
        /// above the centre.
        /// </summary>
        protected RelativeLayout CreateLoadingIndicatorRelativeLayout(View content)
        {
            var relativeLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var indicator = CreateLoadingIndicator();

            relativeLayout.Children.Add(
                content,
                xConstraint: Constraint.Constant(0.0),
                yConstraint: Constraint.Constant(0.0)
            );

            relativeLayout.Children.Add(
                view: indicator,
                xConstraint: Constraint.RelativeToParent((parent) => parent.Width / 2 - 16),
                yConstraint: Constraint.RelativeToParent((parent) => parent.Height / 2 - 16)
            );

            return relativeLayout;
        }

        /// <summary>
        /// Same overlay with AbsoluteLayout: PositionProportional makes the X and Y bounds
        /// fractions of the layout, so the content sits at (0, 0) and the auto-sized spinner is
        /// centred by 0.5, 0.5. Adding the content first draws the indicator on top.
        /// </summary>
        protected AbsoluteLayout CreateLoadingIndicatorAbsoluteLayout(View content)
        {
            var absoluteLayout = new AbsoluteLayout();
            var indicator = CreateLoadingIndicator();

            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            absoluteLayout.Children.Add(content);
            absoluteLayout.Children.Add(indicator);


            return absoluteLayout;
        }

        //Tap event to forgot password
        private async void OnbtnForgotPasswordClicked(object sender, EventArgs e)
        {
            
            await this.Navigation.PushAsync(new BQForgotPasswordRequestPage());
            
        }

        //Opens the first registration step
		private void OnbtnRegisterClicked(object sender, EventArgs e){

			this.Navigation.PushAsync(new BQRegistrationStepOne());
		}

        private async void OnbtnLogInClicked(object sender, EventArgs e){

			// Clears any earlier error and locks the whole page while checks and the network call
			// run; both are undone further down on every path, before any navigation.
			stackLayoutError.IsVisible = false;
			this.Content.IsEnabled=false;
			activityIndicaor.IsVisible = true;
            bool access = false;
            BQUser user = new BQUser();
            user.UserName = txtfldEmailAddress.Text;
            user.Password = txtfldPassword.Text;


            // Checks run in order, both fields non-empty, then email format, then connectivity,
            // and only the first failing check sets lblError.
            if (txtfldEmailAddress.Text.Length > 0 && txtfldPassword.Text.Length > 0)
            {

                if (isEmailValid(txtfldEmailAddress))
                {

                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var UserIDResult = await App.ParseApiManagerObject.LoginAsync(user.UserName, user.Password);

                        // The API result acts as a code: an empty string means wrong credentials
                        // and clears the password, "error" shows a modal alert, and any other
                        // value is taken as the user ID and saved with the email.
                        switch (UserIDResult)

                        {
                            case "":
                                txtfldPassword.Text = "";
                                stackLayoutError.IsVisible = true;
                                lblError.Text = Constants.ALERT_MESSAGE_INCORRECT_CREDENTIALS;

                                break;

                            case "error":

                                await this.DisplayAlert(Constants.ALERT_MESSAGE_TITLE, Constants.error, "OK");
                                break;
                            default:
                                access = true;
                                Helpers.Settings.Username = txtfldEmailAddress.Text;
                                Helpers.Settings.UserID = UserIDResult;
                                break;

                        }


                    }
                    else
                    {

                        //No internet connection
                        stackLayoutError.IsVisible = true;
                        lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;

                    }



                }//Email pattern not recognized
                else
                {
                    stackLayoutError.IsVisible = true;
                    lblError.Text = Constants.ALERT_MESSAGE_INVALID_EMAIL;

                }


            }//Fields empty
            else
            {
                stackLayoutError.IsVisible = true;
                lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;

            }

            this.Content.IsEnabled = true;
            activityIndicaor.IsVisible = false;

            // Navigation waits until the page is unlocked. If settings flag a temporary password,
            // the user must first set a new one; otherwise the menu becomes the root page and
            // App's push-message polling starts.
            if (access)
            {
                if (Helpers.Settings.IsTempPassGenerated)
                {
                    Application.Current.MainPage = new NavigationPage(new BQNewPasswordPage())
                    {
                        BarBackgroundColor = Color.FromHex("#3C3C3C"),
                        BarTextColor = Color.White
                    };

                }
                else
                {
                    Common.menuPage = new BQMenu();
                    Application.Current.MainPage = Common.menuPage;
                    App.getPushMessages();
                }

			}

		}

        /// <summary>
        /// Fetches push messages for Constants.Parse_ConferenceID and broadcasts each through
        /// MessagingCenter under "Push". The timer callback returns false, so each timer fires
        /// once, but it calls this method again, which schedules the next run, giving a fetch
        /// roughly every minute.
        /// </summary>
        public async void getPushMessages()
        {
            ObservableCollection<BQPushMessage> pushMessages = await App.ParseApiManagerObject.GetPushMessages(Constants.Parse_ConferenceID);

            foreach (var pushMsg in pushMessages)
            {
                MessagingCenter.Send(pushMsg, "Push");
            }

            Device.StartTimer(new TimeSpan(0, 1, 0), () =>
            {
                getPushMessages();

                return false;
            });
        }

		#region Methods

		private bool isEmailValid(Entry txtFld){

			string email = txtFld.Text;
			var regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
			var match = regex.Match(email);

			if (match.Success)
				return true;

			return false;

		}
		#endregion
	}
}
