/*
 * Picks the app's first page at startup from a stored first-run flag and whether the Parse manager
 * reports a current user ID, then polls for push messages. Static properties hold the managers and
 * core context shared across the app. Each fetched message is broadcast through MessagingCenter
 * under the "Push" key, so subscribers elsewhere receive it.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using MultiEventsApp.Helpers;

namespace MultiEventsApp
{
    public partial class App : Application
    {
        /// <summary>
        /// The constructor reads ParseApiManagerObject on every launch after the first, so it must
        /// be assigned before App is constructed.
        /// </summary>
        public static ParseApiManager ParseApiManagerObject { get; set; }
        public static PlatformManager PlatformManagerObject { get; set; }

        public static BQCoreSystemContext coreContext { get; set; }
        public App()
        {
            InitializeComponent();


            coreContext = new BQCoreSystemContext();

            // The flag is cleared straight away, so the landing page appears only once; later
            // launches go to the menu or the login page.
            if (Settings.IsFirstRun)
            {
                Settings.IsFirstRun = false;
                this.MainPage = new NavigationPage(new BQLandingPage())
                {
                    BarBackgroundColor = Color.FromHex("#3C3C3C"),
                    BarTextColor = Color.White
                };
            }
            else
            {
                if (App.ParseApiManagerObject.GetCurrentUserID() != null)
                {
                    Common.menuPage = new BQMenu();
                    this.MainPage = Common.menuPage;
                    // Starts the once-a-minute push polling loop for a signed-in user.
                    getPushMessages();
                }
                else
                {
                    this.MainPage = new NavigationPage(new BQLoginPage())
                    {
                        BarBackgroundColor = Color.FromHex("#3C3C3C"),
                        BarTextColor = Color.White
                    };
                }
            }
            
        }

        public async void getConference()
        {
            BQConferenceDetails conference = await App.ParseApiManagerObject.GetConferenceDetailsAsync(Constants.Parse_ConferenceID);
            if (conference != null)
            {

                // When DaysBetween returns zero or less for now and the conference start, the
                // profile screen is hidden before the menu is built.
                if (Common.DaysBetween(DateTime.Now, conference.StartDateTime) <= 0)
                {
                    Common.isUserProfileScreenVisible = false;
                }
                Common.menuPage = new BQMenu();
				MainPage = Common.menuPage;
            }
        }
        public static async void getPushMessages()
        {
            // Messages are fetched only when the user has an accommodation with a non-empty group,
            // but the timer below is still scheduled either way.
            if (Common.newUser.userAccomodation != null && Common.newUser.userAccomodation.group != "" && Common.newUser.userAccomodation != null)
            {
                ObservableCollection<BQPushMessage> messages = await App.ParseApiManagerObject.GetPushMessages(Constants.Parse_ConferenceID);
                foreach (BQPushMessage message in messages)
                {
                    MessagingCenter.Send<BQPushMessage>(message, "Push");
                }
            }
            // The timer is started only after the awaited fetch, so each minute is counted from
            // when the previous fetch ends.
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
                {
                    getPushMessages();    // calls itself
                    return false; // stops device timer
                });
        }

        /// <summary>
        /// Does a single fetch and broadcast, with no accommodation check and no rescheduling.
        /// </summary>
        public static async void getPushMessagesInTimer()
        {
            ObservableCollection<BQPushMessage> messages = await App.ParseApiManagerObject.GetPushMessages(Constants.Parse_ConferenceID);

            foreach (BQPushMessage message in messages)
            {
                MessagingCenter.Send<BQPushMessage>(message, "Push");
            }
        }

        protected override void OnStart()
        {	
        }
        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        protected async void Test()
        {
          
        }
    }
}
