/*
 * First screen offering login or registration. Each button pushes its page onto the navigation
 * stack.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace MultiEventsApp
{
    public partial class BQLandingPage : ContentPage
    {
        public BQLandingPage()
        {
            InitializeComponent();

            btnLogin.Clicked += OnbtnLoginClicked;
            btnRegister.Clicked += OnbtnRegistterClicked;
            // Recorded in the constructor, so the event fires each time a landing page instance is
            // created.
            App.PlatformManagerObject.TrackEvent(Constants.CustomEvent_FirstTimeScreen);
        }       
        void OnbtnLoginClicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new BQLoginPage());
        }
        void OnbtnRegistterClicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new BQRegistrationStepOne());
        }
    }
}
