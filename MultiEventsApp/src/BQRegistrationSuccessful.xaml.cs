/*
 * Confirms a finished registration. When the page is built it checks network connectivity. If
 * online, it loads the user's accommodation, the conference venue and the conference details
 * through the Parse API manager, then builds a styled thank-you heading with the event name; if
 * offline, it shows the connection error instead. The overview button swaps the app's main page
 * for a new menu page, kept in Common.menuPage, and starts fetching push messages.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace MultiEventsApp
{
    public partial class BQRegistrationSuccessful : ContentPage
    {
        /// <summary>
        /// Starts as an empty record so the field is not null before DisplayEventDetails replaces
        /// it with the fetched or rebuilt record.
        /// </summary>
        private BQUserAccomodation accomodationDetails = new BQUserAccomodation();
        public Object refUser;
        private BQConferenceDetails conferenceDetails = new BQConferenceDetails();
        private BQVenue venueDetails = new BQVenue();

        public BQRegistrationSuccessful()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Color.FromHex("#ededed");
            NavigationPage.SetTitleIcon(this, Constants.NAV_IMAGE);
            // Hidden by default; only the offline branch below makes it visible, so a connected
            // launch never shows the error panel.
            stackLayoutError.IsVisible = false;

            btnConferenceOverview.Clicked += OnbtnConferenceOverviewClicked;

            // Connectivity is checked once, when the page is built, and nothing here retries, so a
            // page opened offline keeps its error text even if the connection comes back.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // DisplayEventDetails is async void, so the constructor does not wait for it: the
                // heading appears later, after all three fetches finish, and an exception thrown
                // there is not caught here.
                DisplayEventDetails();
            }
            else
            {
                stackLayoutError.IsVisible = true;
                lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }

            // The screen view is tracked whether or not the data could be loaded.
            App.PlatformManagerObject.TrackEvent(Constants.CustomEvent_RegistrationSuccessfulScreen);
        }

        void OnbtnConferenceOverviewClicked(object sender, EventArgs e)
        {
            // Go to Menu page
            Common.menuPage = new BQMenu();
            // Replacing MainPage rather than pushing a page drops this confirmation from
            // navigation, so the user cannot go back to it; the new menu is also kept in the
            // shared static Common.menuPage.
            Application.Current.MainPage = Common.menuPage;

            //get push mesages
            App.getPushMessages();
        }

        public async void getPushMessages()
        {
            ObservableCollection<BQPushMessage> messages = await App.ParseApiManagerObject.GetPushMessages(Constants.Parse_ConferenceID);

            foreach (BQPushMessage message in messages)
            {
                MessagingCenter.Send<BQPushMessage>(message, "Push");
            }

            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                getPushMessages();
                return false;
            });
        }

        #region Private Methods

        private async void DisplayEventDetails()
        {
            var userID = App.ParseApiManagerObject.GetCurrentUserID();
            // A null result falls to the else branch, which builds a record whose name, address
            // lines and post code are empty strings.
            accomodationDetails = await App.ParseApiManagerObject.GetAccomodationDetailsAsync(userID);

            if (accomodationDetails != null)
            {
                // The fetched object may carry nulls that overwrite the constructor's empty
                // defaults, so each of these fields is reset to an empty string.
                if (accomodationDetails.Name == null)
                {
                    accomodationDetails.Name = "";
                }
                if (accomodationDetails.AddressLine1 == null)
                {
                    accomodationDetails.AddressLine1 = "";
                }
                if (accomodationDetails.AddressLine2 == null)
                {
                    accomodationDetails.AddressLine2 = "";
                }
                if (accomodationDetails.AddressLine3 == null)
                {
                    accomodationDetails.AddressLine3 = "";
                }
                if (accomodationDetails.PostCode == null)
                {
                    accomodationDetails.PostCode = "";
                }
            }
            else
            {
                accomodationDetails = new BQUserAccomodation();
                accomodationDetails.Name = "";
                accomodationDetails.AddressLine1 = "";
                accomodationDetails.AddressLine2 = "";
                accomodationDetails.AddressLine3 = "";
                accomodationDetails.PostCode = "";
            }

            // Same pattern as the accommodation: a missing venue, or a null venue name, room or
            // address, becomes an empty string.
            venueDetails = await App.ParseApiManagerObject.GetVenueDetailsAsync(Constants.Parse_ConferenceID);

            if (venueDetails != null)
            {
                if (venueDetails.VenueName == null)
                {
                    venueDetails.VenueName = "";
                }
                if (venueDetails.RoomName == null)
                {
                    venueDetails.RoomName = "";
                }
                if (venueDetails.Address == null)
                {
                    venueDetails.Address = "";
                }
            }
            else
            {
                venueDetails = new BQVenue();
                venueDetails.VenueName = "";
                venueDetails.RoomName = "";
                venueDetails.Address = "";
            }

            // EventName from this result becomes the bold last span of the heading.
            conferenceDetails = await App.ParseApiManagerObject.GetConferenceDetailsAsync(Constants.Parse_ConferenceID);

            // The heading is three spans in one label: the regular-weight thank-you line, a
            // smaller newline span whose size sets the break's height, and the event name in bold.
            // Device.OnPlatform takes iOS, Android and Windows values in that order, so Windows
            // gets larger text, for example 23 instead of 19, and a font path under Assets.
            var formattedText = new FormattedString();
            formattedText.Spans.Add(new Span
            {
                Text = "THANK YOU FOR REGISTERING FOR",
                ForegroundColor = Color.FromHex("#3d3d3d"),
                FontFamily = Device.OnPlatform("Kingfisher-regular",
                    "kingfisher-regular.otf#Kingfisher-regular",
                    "\\Assets\\Fonts\\kingfisher-regular.otf#Kingfisher-regular"
                ),
                FontSize = Device.OnPlatform(19, 19, 23),
            });
            formattedText.Spans.Add(new Span
            {
                Text = Environment.NewLine,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform("Kingfisher-regular",
                    "kingfisher-regular.otf#Kingfisher-regular",
                    "\\Assets\\Fonts\\kingfisher-regular.otf#Kingfisher"
                ),
                FontSize = Device.OnPlatform(13, 13, 17),
            });
            formattedText.Spans.Add(new Span
            {
                Text = conferenceDetails.EventName,
                ForegroundColor = Color.FromHex("#3d3d3d"),
                FontFamily = Device.OnPlatform("Kingfisher-Bold",
                    "Kingfisher-Bold.otf#Kingfisher-Bold",
                    "\\Assets\\Fonts\\Kingfisher-Bold.otf#Kingfisher"
                ),
                FontSize = Device.OnPlatform(19, 19, 23),
            });

            // Assigning FormattedText replaces whatever the label showed before in one step.
            lblConferenceName.FormattedText = formattedText;
        }

        #endregion
    }
}
