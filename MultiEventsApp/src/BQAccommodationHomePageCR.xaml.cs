/*
 * Shows an event home page with the conference name and dates, a days-to-go count, the venue, the
 * signed-in user's accommodation and five collapsible travel sections. The constructor sets up
 * fonts, tap handlers and hidden sections. If the device is online, it then starts
 * DisplayEventDetails, which loads accommodation, venue and conference data through
 * App.ParseApiManagerObject into three fields. That method replaces missing strings with empty
 * ones and calls updateViews to write them into labels. handleAccordion keeps at most one travel
 * section open, reloadData shows a message and repeats the load on the main thread, and the menu
 * and logout handlers replace or pop the page.
 */
#region Import

using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#endregion

namespace MultiEventsApp
{
	public partial class BQAccommodationHomePageCR : ContentPage
	{
		public object refUser;

		/// <summary>
		/// Replaced by DisplayEventDetails with the loaded record, or with a blank one whose five
		/// text fields are empty strings. updateViews tests those fields against "", so it must
		/// only run after that replacement.
		/// </summary>
		BQUserAccomodation accomodationDetails = new BQUserAccomodation();
		/// <summary>
		/// Replaced by DisplayEventDetails with the loaded conference, which may be null;
		/// updateViews reads its StartDate, EndDate and EventName.
		/// </summary>
		BQConferenceDetails conferenceDetails = new BQConferenceDetails();
		/// <summary>
		/// Filled by DisplayEventDetails so that VenueName, RoomName and Address are never null;
		/// updateViews shows VenueName and Address.
		/// </summary>
		BQVenue venueDetails = new BQVenue();

		public BQAccommodationHomePageCR()
		{
			// Must run first, because it creates the named XAML elements that every later line of
			// the constructor uses.
			InitializeComponent();

            // Hides the navigation bar when the page sits in a NavigationPage, while still setting
            // a title icon for it.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetTitleIcon(this, Constants.NAV_IMAGE);

			//Show/Hide Views Accordian
            stackLayoutError.IsVisible = false;
			// All five travel sections start collapsed; handleAccordion opens them one at a time.
			stackLayoutByAirContent.IsVisible = false;
			stackLayoutByRailContent.IsVisible = false;
			stackLayoutByCoachContent.IsVisible = false;
			stackLayoutByRoadContent.IsVisible = false;
            stackLayoutCarParkingContent.IsVisible = false;


            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // this title uses 18 points on iOS and Android and 21 on Windows Phone.
            lblYourAccommodationTitle.FontFamily = Device.OnPlatform("Arial-BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial");
            lblYourAccommodationTitle.FontSize = Device.OnPlatform(18, 18, 21);

            lblTravelTitle.FontFamily = Device.OnPlatform("Arial-BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial");
            lblTravelTitle.FontSize = Device.OnPlatform(18, 18, 21);

			// Connectivity is checked only once, here. When offline the data load is skipped and
			// the error strip shows instead; the load then runs again only through reloadData.
			if (CrossConnectivity.Current.IsConnected)
			{
				// DisplayEventDetails is async void and is not awaited, so the constructor
				// finishes and the page appears while the data is still loading.
				DisplayEventDetails();
			}
			else
			{
				// Shows the shared error strip with the standard offline message; the link
				// handlers below reuse the same strip.
				stackLayoutError.IsVisible = true;
				lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
			}

			//By air
			var gestureRecognizerAir = new TapGestureRecognizer();
			// Each header tap passes a fixed position, 1 to 5 in the order air, rail, coach, road,
			// car parking, which handleAccordion maps to the matching arrow and content view.
			gestureRecognizerAir.Tapped += (s, e) =>
			{
				// handle the tap
				handleAccordion(1);
			};
			stackLayoutByAir.GestureRecognizers.Add(gestureRecognizerAir);

			//Train
			var gestureRecognizerRail = new TapGestureRecognizer();
			gestureRecognizerRail.Tapped += (s, e) =>
			{
				// handle the tap
				handleAccordion(2);
			};
			stackLayoutByRail.GestureRecognizers.Add(gestureRecognizerRail);

			//Coach
			var gestureRecognizerCoach = new TapGestureRecognizer();
			gestureRecognizerCoach.Tapped += (s, e) =>
			{
				// handle the tap
				handleAccordion(3);
			};
			stackLayoutByCoach.GestureRecognizers.Add(gestureRecognizerCoach);

			//By road
			var gestureRecognizerRoad = new TapGestureRecognizer();
			gestureRecognizerRoad.Tapped += (s, e) =>
			{
				// handle the tap
				handleAccordion(4);
			};
			stackLayoutByRoad.GestureRecognizers.Add(gestureRecognizerRoad);

			//Car parking
			var gestureRecognizerCarParking = new TapGestureRecognizer();
			gestureRecognizerCarParking.Tapped += (s, e) =>
			{
				// handle the tap
				handleAccordion(5);
			};
			stackLayoutCarParking.GestureRecognizers.Add(gestureRecognizerCarParking);

			var gestureRecognizerMail = new TapGestureRecognizer();
			// Clears any earlier error first, so a stale offline message disappears once a tap is
			// made while online.
			gestureRecognizerMail.Tapped += (s, e) =>
			{
				// handle the tap
                stackLayoutError.IsVisible = false;

				if (CrossConnectivity.Current.IsConnected)
				{
					// Builds a mailto URI from the label's current text, so the label must hold a
					// bare address; new Uri throws UriFormatException if the result is not a valid
					// URI.
					Device.OpenUri(new Uri("mailto:" + hyperlinkEmail.Text));
				}
				else
				{
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
				}
			};
			hyperlinkEmail.GestureRecognizers.Add(gestureRecognizerMail);

			var gestureRecognizerNationalExpress = new TapGestureRecognizer();
			// Same pattern as the mail link, except that the label text itself is opened as the
			// URI, so it must be a full absolute address including its scheme.
			gestureRecognizerNationalExpress.Tapped += (s, e) =>
			{
				// handle the tap
                stackLayoutError.IsVisible = false;

				if (CrossConnectivity.Current.IsConnected)
				{
					Device.OpenUri(new Uri(hyperlinkNationalExpress.Text));
				}
				else
				{
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
				}
			};
			hyperlinkNationalExpress.GestureRecognizers.Add(gestureRecognizerNationalExpress);

			var gestureRecognizerNationalRail = new TapGestureRecognizer();
			// Behaves like the previous link handler, using this label's own text as the URI.
			gestureRecognizerNationalRail.Tapped += (s, e) =>
			{
				// handle the tap
                stackLayoutError.IsVisible = false;

				if (CrossConnectivity.Current.IsConnected)
				{
					Device.OpenUri(new Uri(hyperlinkNationalRail.Text));
				}
				else
				{
					stackLayoutError.IsVisible = true;
					lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
				}
			};
			hyperlinkNationalRail.GestureRecognizers.Add(gestureRecognizerNationalRail);

			// Builds a TableView in code with four sections that have empty titles. Each section
			// holds one ViewCell of fixed height (50, 200, 160 and 160), for the days-to-go
			// banner, the event venue block, the accommodation text and the travel text.
			TableView table = new TableView
			{
				HasUnevenRows = true
			};

			StackLayout stackLayoutDaysToGo = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.FromHex("#ff6600"),
			};

			Label lblDaysToGo = new Label();

			FormattedString fsDaysToGo = new FormattedString();

			// This banner's count is fixed text; the computed count is written to lblTopTitle by
			// updateViews instead.
			fsDaysToGo.Spans.Add(new Span
			{
				Text = "37 ",
				ForegroundColor = Color.FromHex("#ffffff"),
				FontFamily = Device.OnPlatform("Kingfisher-Bold", "Kingfisher-Bold.otf#Kingfisher-Bold", "\\Assets\\Fonts\\Kingfisher-Bold.otf#Kingfisher"),
				FontSize = Device.OnPlatform(20, 20, 24),
			});
			fsDaysToGo.Spans.Add(new Span
			{
				Text = "DAYS TO GO",
				ForegroundColor = Color.FromHex("#ffffff"),
				FontFamily = Constants.FONT_KF_REGULAR,
				FontSize = 19,
			});

			lblDaysToGo.VerticalTextAlignment = TextAlignment.Center;
			lblDaysToGo.HorizontalTextAlignment = TextAlignment.Center;
			lblDaysToGo.FontSize = 19;
			lblDaysToGo.FormattedText = fsDaysToGo;
			lblDaysToGo.HeightRequest = 50;
			lblDaysToGo.TextColor = Color.FromHex("#ffffff");
			lblDaysToGo.WidthRequest = this.Width;

			stackLayoutDaysToGo.Children.Add(lblDaysToGo);

			//Event Venue
			StackLayout stackLayoutAccommodationDetails = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				WidthRequest = this.Width,
				Padding = new Thickness(0, 30, 0, 0),
			};

			// The inner layout adds 20 units of padding on each side, while the outer one adds 30
			// units at the top.
			StackLayout stackLayoutAccommodationSubDetails = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				WidthRequest = this.Width,
				Padding = new Thickness(20, 0, 20, 0),
			};

            stackLayoutAccommodationDetails.Children.Add(stackLayoutAccommodationSubDetails);

            Label lblEventVenue = new Label();
			FormattedString fsEventVenue = new FormattedString();
            fsEventVenue.Spans.Add(new Span
                                   {
                Text = "B&Q November references",
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Constants.FONT_ARIAL_BOLD,
				FontSize = 17,
			});

			lblEventVenue.VerticalTextAlignment = TextAlignment.Center;
			lblEventVenue.HorizontalTextAlignment = TextAlignment.Start;
			lblEventVenue.FormattedText = fsEventVenue;
			lblEventVenue.TextColor = Color.FromHex("3c3c3c");
			lblEventVenue.WidthRequest = this.Width;

			stackLayoutAccommodationSubDetails.Children.Add(lblEventVenue);

			Label lblVenueEventAddressDate = new Label();
			FormattedString fsEventAddressDate = new FormattedString();
			fsEventAddressDate.Spans.Add(new Span
				{
				Text = "13th - 15th November 2016",
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Constants.FONT_ARIAL_REGULAR,
				FontSize = 12,
			});

			lblVenueEventAddressDate.VerticalTextAlignment = TextAlignment.Center;
			lblVenueEventAddressDate.HorizontalTextAlignment = TextAlignment.Start;
			lblVenueEventAddressDate.FormattedText = fsEventAddressDate;
			lblVenueEventAddressDate.TextColor = Color.FromHex("3c3c3c");
			lblVenueEventAddressDate.WidthRequest = this.Width;

			stackLayoutAccommodationSubDetails.Children.Add(lblVenueEventAddressDate);

			//Accommodation grey
			StackLayout stackLayoutAccommodationGrey = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,

                WidthRequest = this.Width,
                Padding = new Thickness(0, 20, 0, 0),
                Spacing = 0,
			};

			Label lblVenueDressLocation = new Label();
			FormattedString fsventeDressLocation = new FormattedString();
			fsventeDressLocation.Spans.Add(new Span
			{
				Text = "1 Example Road",
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Constants.FONT_ARIAL_REGULAR,
				FontSize = 12,
			});

			lblVenueDressLocation.FormattedText = fsventeDressLocation;
            lblVenueDressLocation.VerticalOptions = LayoutOptions.Start;
            lblVenueDressLocation.HorizontalTextAlignment = TextAlignment.Start;
			lblVenueDressLocation.TextColor = Color.FromHex("3c3c3c");
			lblVenueDressLocation.WidthRequest = 80;

			stackLayoutAccommodationGrey.Children.Add(lblVenueDressLocation);

            stackLayoutAccommodationSubDetails.Children.Add(stackLayoutAccommodationGrey);


            //Your Accommodation
            StackLayout stackLayoutAccommodation = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                WidthRequest = this.Width,
                Padding = new Thickness(20, 30, 20, 30),
                Spacing = 30,
            };


            Label lblYourAccommodationHeader = new Label();
            FormattedString fsYourAccommodationTitle = new FormattedString();
            fsYourAccommodationTitle.Spans.Add(new Span
            {
                Text = "Your accommodation",
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Constants.FONT_ARIAL_BOLD,
                FontSize = 17,
            });

            lblYourAccommodationHeader.FormattedText = fsYourAccommodationTitle;

            lblYourAccommodationHeader.VerticalTextAlignment = TextAlignment.Center;
            lblYourAccommodationHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblYourAccommodationHeader.TextColor = Color.FromHex("3c3c3c");
            lblYourAccommodationHeader.WidthRequest = this.Width;

            stackLayoutAccommodation.Children.Add(lblYourAccommodationHeader);

            Label lblYourAccommodationSubTitle = new Label();
			FormattedString fsyourAccommodationSubTitle = new FormattedString();
			fsyourAccommodationSubTitle.Spans.Add(new Span
				{
				Text = "Please check back at a later date for details on your accommodation.",
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Constants.FONT_ARIAL_REGULAR,
				FontSize = 12,
			});

            lblYourAccommodationSubTitle.FormattedText = fsyourAccommodationSubTitle;

            lblYourAccommodationSubTitle.VerticalTextAlignment = TextAlignment.Center;
            lblYourAccommodationSubTitle.HorizontalTextAlignment = TextAlignment.Start;
            lblYourAccommodationSubTitle.TextColor = Color.FromHex("3c3c3c");
            lblYourAccommodationSubTitle.WidthRequest = this.Width;

            stackLayoutAccommodation.Children.Add(lblYourAccommodationSubTitle);


            //Travel part

            StackLayout stackLayoutTravel = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                WidthRequest = this.Width,
                Padding = new Thickness(20, 30, 20, 30),
                Spacing = 30,
            };

            Label lblTravelHeader = new Label();
            FormattedString fsTravelTitle = new FormattedString();
            fsTravelTitle.Spans.Add(new Span
            {
                Text = "Travel",
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Constants.FONT_ARIAL_BOLD,
                FontSize = 17,
            });

            lblTravelHeader.FormattedText = fsTravelTitle;

            lblTravelHeader.VerticalTextAlignment = TextAlignment.Center;
            lblTravelHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblTravelHeader.TextColor = Color.FromHex("3c3c3c");
            lblTravelHeader.WidthRequest = this.Width;

            stackLayoutTravel.Children.Add(lblTravelHeader);

            Label lablTravelDetails = new Label();
            FormattedString fsTravelDetails = new FormattedString();
            fsTravelDetails.Spans.Add(new Span
            {
                Text = "Please book your travel using the travel tool on the HRG website. You can find this by visiting the Travel page on intercom.  Please note: all travel and accommodation must be charged to your local cost centre.  Multi-traveller and\u00A0other complex bookings should be made via the HRG Travel team on\u00A001632 960000 or via email: travel.desk@travel.example.",
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Constants.FONT_ARIAL_REGULAR,
                FontSize = 12,
            });

            lablTravelDetails.FormattedText = fsTravelDetails;

            lablTravelDetails.VerticalTextAlignment = TextAlignment.Center;
            lablTravelDetails.HorizontalTextAlignment = TextAlignment.Start;
            lablTravelDetails.TextColor = Color.FromHex("3c3c3c");
            lablTravelDetails.WidthRequest = this.Width;

            stackLayoutTravel.Children.Add(lablTravelDetails);


			TableRoot root = new TableRoot();

			TableSection tableSectionPrimaryBlank = new TableSection("");
			tableSectionPrimaryBlank.Add(new ViewCell { View = stackLayoutDaysToGo, Height = 50 });

			root.Add(tableSectionPrimaryBlank);

			//Event Venue
			TableSection tableSectionEventVenue = new TableSection("");
            tableSectionEventVenue.Add(new ViewCell { View = stackLayoutAccommodationDetails, Height = 200 });

			root.Add(tableSectionEventVenue);

            TableSection tableSectionSectionVenueAccommodatin = new TableSection("");
            tableSectionSectionVenueAccommodatin.Add(new ViewCell { View = stackLayoutAccommodation, Height = 160 });

			root.Add(tableSectionSectionVenueAccommodatin);

            TableSection tableSectionSectionVenueTravel = new TableSection("");
            tableSectionSectionVenueTravel.Add(new ViewCell { View = stackLayoutTravel, Height = 160 });

            root.Add(tableSectionSectionVenueTravel);
            
            table.Root = root;

            table.BackgroundColor = Color.FromHex("#EEEEEF");
            // The observer is built with this page, so it can reach the page's public members such
            // as reloadData, and is registered through App.ParseApiManagerObject.attachedNotify.
            BQPushNotification pushObserver = new BQPushNotification("No need to define",this);
            App.ParseApiManagerObject.attachedNotify(pushObserver);

			// Reports a home-screen analytics event each time this page is constructed, including
			// the rebuilds done by Menu_Clicked.
			App.PlatformManagerObject.TrackEvent(Constants.CustomEvent_HomeScreen);

		}

		/// <summary>
		/// Inserts the login page below this one and then pops, so the login page becomes current
		/// without a forward push. The insert must come first because InsertPageBefore needs this
		/// page to still be on the stack.
		/// </summary>
		async void OnLogoutButtonClicked(object sender, EventArgs e)
		{
			Navigation.InsertPageBefore(new BQLoginPage(), this);
			await Navigation.PopAsync();

		}

		/// <summary>
		/// Fills lblTopTitle, lblTitle, lblSubTitle and lblYourAccommodation from the three fields.
		/// It expects DisplayEventDetails to have set conferenceDetails with non-null StartDate and
		/// EndDate, and to have replaced null accommodation and venue strings with empty ones.
		/// </summary>
		void updateViews()
		{
			DateTime eventStartDate = new DateTime();
			DateTime eventEndDate = new DateTime();

			// Only the text before the first space is kept, which drops any time part that follows
			// the date.
			string eventStartDateFull = conferenceDetails.StartDate.Split(' ')[0];
			string eventEndDateFull = conferenceDetails.EndDate.Split(' ')[0];

			// Formats are tried in a fixed order and the first that parses both dates wins. The
			// dates were written in the current culture (Common.ConvertDateTimeToString), so that
			// culture reads them first, and an ambiguous value such as "03/11/2016" keeps its day
			// and month. Reordering these attempts changes which day and month a date gets.
			try
			{
				eventStartDate = DateTime.Parse(eventStartDateFull, CultureInfo.CurrentCulture);
				eventEndDate = DateTime.Parse(eventEndDateFull, CultureInfo.CurrentCulture);
			}
			catch (Exception)
			{
				try
				{
					// Each fallback parses both dates again. When a later attempt succeeds, the
					// pair therefore comes from one format, and a start date assigned by an
					// earlier attempt is overwritten.
					eventStartDate = DateTime.ParseExact(eventStartDateFull, "dd-MM-yyyy", CultureInfo.InvariantCulture);
					eventEndDate = DateTime.ParseExact(eventEndDateFull, "dd-MM-yyyy", CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					try
					{
						eventStartDate = DateTime.ParseExact(eventStartDateFull, "dd/MM/yyyy", CultureInfo.InvariantCulture);
						eventEndDate = DateTime.ParseExact(eventEndDateFull, "dd/MM/yyyy", CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						try
						{
							eventStartDate = DateTime.ParseExact(eventStartDateFull, "d/M/yyyy", CultureInfo.InvariantCulture);
							eventEndDate = DateTime.ParseExact(eventEndDateFull, "d/M/yyyy", CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{
							try
							{
								eventStartDate = DateTime.ParseExact(eventStartDateFull, "M/d/yyyy", CultureInfo.InvariantCulture);
								eventEndDate = DateTime.ParseExact(eventEndDateFull, "M/d/yyyy", CultureInfo.InvariantCulture);
							}
							catch (Exception)
							{
								try
								{
									// This is the last format tried. If it also fails, the
									// exception is swallowed and each date keeps whatever an
									// earlier attempt assigned, or DateTime.MinValue, so the page
									// still renders.
									eventStartDate = DateTime.ParseExact(eventStartDateFull, "d-M-yyyy", CultureInfo.InvariantCulture);
									eventEndDate = DateTime.ParseExact(eventEndDateFull, "d-M-yyyy", CultureInfo.InvariantCulture);
								}
								catch (Exception)
								{
								}
							}
						}
					}
				}
			}

			// Both dates are moved one day later before they are counted and displayed; for
			// example, a parsed start day of 13 becomes 14.
			eventStartDate = eventStartDate.AddDays(1);
			eventEndDate = eventEndDate.AddDays(1);

			FormattedString fsDaysToGo = new FormattedString();
			// DaysBetween truncates toward zero, so an event 36.6 days away shows 36 and one less
			// than a day past shows 0; events further in the past give negative counts.
			string totalDays = DaysBetween(System.DateTime.Now, eventStartDate).ToString();

			fsDaysToGo.Spans.Add(new Span
			{
				Text = totalDays + " ",
				ForegroundColor = Color.FromHex("#ffffff"),
				FontFamily = Device.OnPlatform("Kingfisher-Bold", "Kingfisher-Bold.otf#Kingfisher-Bold", "\\Assets\\Fonts\\Kingfisher-Bold.otf#Kingfisher"),
				FontSize = Device.OnPlatform(21, 21, 25),
			});
			fsDaysToGo.Spans.Add(new Span
			{
				Text = "DAYS TO GO",
				ForegroundColor = Color.FromHex("#ffffff"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(19, 19, 23),
			});

			// Replaces any earlier text in lblTopTitle, so a repeat load started by reloadData
			// refreshes the count.
			lblTopTitle.FormattedText = fsDaysToGo;

			FormattedString fsEventDetails = new FormattedString();

			string eventStartMonth = "";
			string eventEndMonth = "";
			string eventStartMonthYear="";
			string eventStartYear = "";

			string eventStartDaySuffix = "";
			string eventEndDaySuffix = "";

			if (eventStartDate.Month == eventEndDate.Month)
			{
				// Month names come from the current culture, so they follow the device language.
				eventStartMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(eventStartDate.Month);

				eventStartMonthYear = eventStartDate.Year.ToString();
				eventStartDaySuffix = eventStartDate.Day.ToString() + "" + getDaySuffix(eventStartDate.Day);

			}
			else
			{
				eventStartMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(eventStartDate.Month);

				eventStartMonthYear = eventStartDate.Year.ToString();
			}

			eventEndMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(eventEndDate.Month);

			eventStartYear = eventStartDate.Year.ToString();

			// Day numbers get an English ordinal suffix from getDaySuffix; for example, 3 becomes
			// "3rd" and 12 becomes "12th".
			eventStartDaySuffix = eventStartDate.Day.ToString() + "" + getDaySuffix(eventStartDate.Day);
			eventEndDaySuffix = eventEndDate.Day.ToString() + "" + getDaySuffix(eventEndDate.Day);

			fsEventDetails.Spans.Add(new Span
				{
				Text = conferenceDetails.EventName,
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Device.OnPlatform("Arial-BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial"),
				FontSize = Device.OnPlatform(18, 18, 21),
			});

			fsEventDetails.Spans.Add(new Span
			{
				Text = System.Environment.NewLine,
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Device.OnPlatform("Arial-BoldMT", "arial-bold.ttf#arial-bold", "\\Assets\\Fonts\\arial-bold.ttf#arial"),
				FontSize = Device.OnPlatform(18, 18, 21),
			});
			fsEventDetails.Spans.Add(new Span
			{
				Text = eventStartDaySuffix+" "+eventStartMonth + " " + eventStartMonthYear + " - " + eventEndDaySuffix + " " + eventEndMonth + " "+eventEndDate.Year.ToString(),
				ForegroundColor = Color.FromHex("#3c3c3c"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(13, 13, 17),
			});

			lblTitle.FormattedText = fsEventDetails;

			FormattedString fsAccommodationVenueDetails = new FormattedString();

			// Venue name and address go on separate lines, each followed by a newline; empty
			// strings set by DisplayEventDetails give blank lines rather than an exception.
			fsAccommodationVenueDetails.Spans.Add(new Span
				{
				Text = venueDetails.VenueName,
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(13, 13, 17),
			});

            fsAccommodationVenueDetails.Spans.Add(new Span
				{
				Text = System.Environment.NewLine,
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(13, 13, 17),
			});


			fsAccommodationVenueDetails.Spans.Add(new Span
				{
				Text = venueDetails.Address,
				ForegroundColor = Color.FromHex("#3c3c3c"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(13, 13, 17),
			});

			fsAccommodationVenueDetails.Spans.Add(new Span
				{
				Text = System.Environment.NewLine,
				ForegroundColor = Color.FromHex("#3C3C3C"),
				FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
				FontSize = Device.OnPlatform(13, 13, 17),
			});

			lblSubTitle.FormattedText = fsAccommodationVenueDetails;

			FormattedString fsAccommodationDetails = new FormattedString();
			// Each accommodation field adds its text and a newline only when it is non-empty, so
			// missing lines leave no gaps. This test relies on DisplayEventDetails having turned
			// nulls into empty strings, since a null would pass it and add an empty span.
			if (accomodationDetails.Name != "")
			{
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = accomodationDetails.Name,
					ForegroundColor = Color.FromHex("#3c3c3c"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = System.Environment.NewLine,
					ForegroundColor = Color.FromHex("#3C3C3C"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
			}
			if (accomodationDetails.AddressLine1 != "")
			{
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = accomodationDetails.AddressLine1,
					ForegroundColor = Color.FromHex("#3c3c3c"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = System.Environment.NewLine,
					ForegroundColor = Color.FromHex("#3C3C3C"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
			}
			if (accomodationDetails.AddressLine2 != "")
			{
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = accomodationDetails.AddressLine2,
					ForegroundColor = Color.FromHex("#3c3c3c"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = System.Environment.NewLine,
					ForegroundColor = Color.FromHex("#3C3C3C"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
			}
			if (accomodationDetails.AddressLine3 != "")
			{
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = accomodationDetails.AddressLine3,
					ForegroundColor = Color.FromHex("#3c3c3c"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = System.Environment.NewLine,
					ForegroundColor = Color.FromHex("#3C3C3C"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
			}
			if (accomodationDetails.PostCode != "")
			{
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = accomodationDetails.PostCode,
					ForegroundColor = Color.FromHex("#3c3c3c"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
				fsAccommodationDetails.Spans.Add(new Span
				{
					Text = System.Environment.NewLine,
					ForegroundColor = Color.FromHex("#3C3C3C"),
					FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
					FontSize = Device.OnPlatform(13, 13, 17),
				});
			}


			lblYourAccommodation.FormattedText = fsAccommodationDetails;
			// The placeholder depends on AddressLine1 alone, so a record that has a name but no
			// first address line still gets the placeholder text set.
			if (accomodationDetails.AddressLine1 == "")
			{
				lblYourAccommodation.Text = "Please check back at a later date for detail on your accommodation.";
			}
		}

		/// <summary>
		/// Counts whole days from startDate to endDate; the cast drops the fraction toward zero, so
		/// 2.9 days gives 2 and -0.5 gives 0.
		/// </summary>
		public int DaysBetween(DateTime startDate, DateTime endDate)
		{
			return (int)endDate.Subtract(startDate).TotalDays;
		}

		/// <summary>
		/// Returns the English ordinal ending for a day of the month. 11, 12 and 13 fall to the
		/// default and get "th", as does every value outside the listed cases, including 0 and
		/// numbers above 31.
		/// </summary>
		private string getDaySuffix(int day)
		{
			switch (day)
			{
				case 1:
				case 21:
				case 31:
					return "st";
				case 2:
				case 22:
					return "nd";
				case 3:
				case 23:
					return "rd";
				default:
					return "th";
			}
		}


		/// <summary>
		/// Fetches the accommodation record for the current user ID and returns it as it comes,
		/// with no replacement of a null record or null fields.
		/// </summary>
		private async Task<BQUserAccomodation> GetAccomodationDetails()
		{
			string userID = App.ParseApiManagerObject.GetCurrentUserID();
			return await App.ParseApiManagerObject.GetAccomodationDetailsAsync(userID);
		}

		/// <summary>
		/// Fetches the venue for the configured conference ID and returns it without replacing null
		/// values.
		/// </summary>
		private async Task<BQVenue> GetVenueDetails()
		{
			return await App.ParseApiManagerObject.GetVenueDetailsAsync(Constants.Parse_ConferenceID);
		}

		/// <summary>
		/// Moves onto the main thread before touching the UI, then shows the message and starts a
		/// fresh DisplayEventDetails load. Neither call is awaited, so the load begins while the
		/// alert is still open.
		/// </summary>
		public async void reloadData(BQPushNotificationMessage message)
		{
			
			Device.BeginInvokeOnMainThread(() =>
			{
               DisplayAlert(Constants.ALERT_MESSAGE_TITLE, message.Text, "OK");
			   DisplayEventDetails();
			});
				
		}

		async void DisplayEventDetails()
		{
			// Hides the content behind a loading view while the three requests run one after
			// another; the views are swapped back only after all three awaits return.
			indicatorView.IsVisible = true;
			parentView.IsVisible = false;

			activityIndicaor.IsVisible = true;

			// The user ID is read at call time, so a reload after a new sign-in fetches that
			// user's record.
			string userID = App.ParseApiManagerObject.GetCurrentUserID();
			accomodationDetails = await App.ParseApiManagerObject.GetAccomodationDetailsAsync(userID);
			// A null result is replaced with a blank record and null fields with empty strings, so
			// updateViews can compare each field with "" and append it without null checks.
			if (accomodationDetails != null)
			{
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

			// Same normalising as for accommodation, covering VenueName, RoomName and Address.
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
			// Conference details are not normalised. updateViews splits StartDate and EndDate
			// directly, so it runs only when the conference and its dates were loaded.
			conferenceDetails = await App.ParseApiManagerObject.GetConferenceDetailsAsync(Constants.Parse_ConferenceID);
			// When this test fails, updateViews is skipped and the labels keep their previous
			// text, so a reload whose conference request returns nothing leaves the earlier dates
			// in place.
			if (conferenceDetails?.StartDate != null && conferenceDetails.EndDate != null)
				updateViews();

			activityIndicaor.IsVisible = false;
			indicatorView.IsVisible = false;
			parentView.IsVisible = true;

			// Every load ends with all travel sections collapsed, even if one was open before a
			// reload.
			stackLayoutByAirContent.IsVisible = false;
			stackLayoutByRailContent.IsVisible = false;
			stackLayoutByCoachContent.IsVisible = false;
			stackLayoutByRoadContent.IsVisible = false;
			stackLayoutCarParkingContent.IsVisible = false;
		}


		/// <summary>
		/// Opens the section at position 1 to 5 and collapses the other four, pointing the open
		/// section's arrow down and the rest left; any other position changes nothing. Only the
		/// fade is awaited, so a second tap during the fade switches sections at once.
		/// </summary>
		async void handleAccordion(int position)
		{
			if (position == 1)
			{
				arrow_by_air.Source = Constants.DOWN_ARROW_IMAGE;
				arrow_by_rail.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_coach.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_road.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_car_parking.Source = Constants.LEFT_ARROW_IMAGE;

				stackLayoutByAirContent.IsVisible = true;
				stackLayoutByRailContent.IsVisible = false;
				stackLayoutByCoachContent.IsVisible = false;
				stackLayoutByRoadContent.IsVisible = false;
				stackLayoutCarParkingContent.IsVisible = false;

				// Each branch fades the tapped section's arrow over 750 ms to full opacity.
				await arrow_by_air.FadeTo(1, 750, Easing.Linear);
			}
			else if (position == 2)
			{
				arrow_by_air.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_rail.Source = Constants.DOWN_ARROW_IMAGE;
				arrow_by_coach.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_road.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_car_parking.Source = Constants.LEFT_ARROW_IMAGE;


				stackLayoutByAirContent.IsVisible = false;
				stackLayoutByRailContent.IsVisible = true;
				stackLayoutByCoachContent.IsVisible = false;
				stackLayoutByRoadContent.IsVisible = false;
				stackLayoutCarParkingContent.IsVisible = false;

				await arrow_by_rail.FadeTo(1, 750, Easing.Linear);
			}
			else if (position == 3)
			{
				arrow_by_air.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_rail.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_coach.Source = Constants.DOWN_ARROW_IMAGE;
				arrow_by_road.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_car_parking.Source = Constants.LEFT_ARROW_IMAGE;

				stackLayoutByAirContent.IsVisible = false;
				stackLayoutByRailContent.IsVisible = false;
				stackLayoutByCoachContent.IsVisible = true;
				stackLayoutByRoadContent.IsVisible = false;
				stackLayoutCarParkingContent.IsVisible = false;

				await arrow_by_coach.FadeTo(1, 750, Easing.Linear);
			}
			else if (position == 4)
			{
				arrow_by_air.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_rail.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_coach.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_road.Source = Constants.DOWN_ARROW_IMAGE;
				arrow_car_parking.Source = Constants.LEFT_ARROW_IMAGE;

				stackLayoutByAirContent.IsVisible = false;
				stackLayoutByRailContent.IsVisible = false;
				stackLayoutByCoachContent.IsVisible = false;
				stackLayoutByRoadContent.IsVisible = true;
				stackLayoutCarParkingContent.IsVisible = false;

				await arrow_by_road.FadeTo(1, 750, Easing.Linear);
			}
			else if (position == 5)
			{
				arrow_by_air.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_rail.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_coach.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_by_road.Source = Constants.LEFT_ARROW_IMAGE;
				arrow_car_parking.Source = Constants.DOWN_ARROW_IMAGE;

				stackLayoutByAirContent.IsVisible = false;
				stackLayoutByRailContent.IsVisible = false;
				stackLayoutByCoachContent.IsVisible = false;
				stackLayoutByRoadContent.IsVisible = false;
				stackLayoutCarParkingContent.IsVisible = true;

				await arrow_car_parking.FadeTo(1, 750, Easing.Linear);
			}


		}

        /// <summary>
        /// Awaits the push of the BQMenu modal, then reads Common.selectedMenuItem. "Profile" and
        /// "Venue" each set a fresh NavigationPage as MainPage, which drops the current navigation
        /// stack; any other value leaves this page in place.
        /// </summary>
        async void Menu_Clicked(object sender, EventArgs args)
        {
			await Navigation.PushModalAsync(new BQMenu());

			if(Common.selectedMenuItem == "Profile")
			{ 
				// A new instance repeats the whole constructor, including its connectivity check,
				// data load, observer registration and analytics event.
				Application.Current.MainPage = new NavigationPage(new BQAccommodationHomePageCR()) { BarBackgroundColor = Color.FromHex("#3C3C3C"), BarTextColor = Color.White };
			}
			else if (Common.selectedMenuItem == "Venue")
			{
				Application.Current.MainPage = new NavigationPage(new BQVenuePage()) { BarBackgroundColor = Color.FromHex("#3C3C3C"), BarTextColor = Color.White };
			}
        }
	}
}
