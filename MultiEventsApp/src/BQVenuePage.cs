/*
 * Shows the conference venue. The constructor wires the directions button and starts getVenue
 * without awaiting it, so the page appears before the data does. getVenue fetches the venue
 * through App.ParseApiManagerObject and stores it in the venue field. It then writes the name,
 * room list and telephone into lblVenueDetails, pins the venue on Map and sizes the map from the
 * page width and the number of detail lines. OnGetDirectionClicked reads that same venue field,
 * gets the device position and hands both ends of the route to the platform's maps app. Failures
 * in the map and directions steps show a location-service alert.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace MultiEventsApp
{
    public partial class BQVenuePage : BQParentPage
    {
        /// <summary>
        /// Null until getVenue completes; the direction handler does nothing until then.
        /// </summary>
        BQVenue venue;

        public BQVenuePage()
        {
            InitializeComponent();
            // The handler is attached before getVenue starts, so a tap that arrives before loading
            // finishes reaches the handler's null check.
            btnDirection.Clicked += OnGetDirectionClicked;
            getVenue();
        }

        public void MenuClicked(object sender, EventArgs e)
        {
            // Sets IsPresented on the shared Common.menuPage so that its master pane opens.
            Common.menuPage.IsPresented = true;
        }

        /// <summary>
        /// Async void, so an exception thrown before the try block below is not observed by any
        /// caller; a venue without a room name shows no room lines.
        /// </summary>
        public async void getVenue()
        {
            venue = await App.ParseApiManagerObject.GetVenueDetailsAsync(Constants.Parse_ConferenceID);
            if (venue != null) {
           		FormattedString MyVenueInfo = new FormattedString();
                char[] delimiter = { ',' };

                // Rooms are stored as one comma-separated string. The null guard lets Split run on
                // a missing value.
                string[] roomNames = (venue.RoomName ?? "").Split(delimiter);

                string roomLines = "";
                // Each room becomes its own line. For example, "Hall A,Hall B" gives "\nHall
                // A\nHall B".
                foreach (string roomName in roomNames) {
                    roomLines = roomLines + "\n" + roomName;
                }
                
                // The newline spans and the venue name use the bold font at size 16 (19 on Windows
                // Phone). The rooms and telephone use the regular font at size 14 (18 on Windows
                // Phone).
                MyVenueInfo.Spans.Add(new Span { Text = Environment.NewLine, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "Arial-BoldMT", Android: "arial-bold.ttf#arial-bold", WinPhone: "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 16, Android: 16, WinPhone: 19) });
                MyVenueInfo.Spans.Add(new Span { Text = venue.VenueName, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "Arial-BoldMT", Android: "arial-bold.ttf#arial-bold", WinPhone: "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 16, Android: 16, WinPhone: 19) });
                MyVenueInfo.Spans.Add(new Span { Text = Environment.NewLine, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "Arial-BoldMT", Android: "arial-bold.ttf#arial-bold", WinPhone: "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 16, Android: 16, WinPhone: 19) });
                MyVenueInfo.Spans.Add(new Span { Text = roomLines, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "ArialMT", Android: "arial.ttf#arial", WinPhone: "\\Assets\\Fonts\\arial.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 14, Android: 14, WinPhone: 18) });
                MyVenueInfo.Spans.Add(new Span { Text = Environment.NewLine, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "Arial-BoldMT", Android: "arial-bold.ttf#arial-bold", WinPhone: "\\Assets\\Fonts\\arial-bold.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 16, Android: 16, WinPhone: 19) });
				MyVenueInfo.Spans.Add(new Span { Text = venue.Telephone, ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Device.OnPlatform<string>(iOS: "ArialMT", Android: "arial.ttf#arial", WinPhone: "\\Assets\\Fonts\\arial.ttf#arial"), FontSize = Device.OnPlatform<int>(iOS: 14, Android: 14, WinPhone: 18) });

           		lblVenueDetails.FormattedText = MyVenueInfo;
                try
                {
                	// Latitude and longitude are stored as strings and parsed with the invariant
                	// culture, so a decimal point is expected whatever the device locale. A parse
                	// failure lands in the catch below.
                	var venuePosition = new Position(Convert.ToDouble(venue.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(venue.Longitude, CultureInfo.InvariantCulture));
                
               		var venuePin = new Pin
                	{
                    	Type = PinType.Place,
                    	Position = venuePosition,
                    	Label = venue.VenueName,
                    	Address = venue.RoomName
                	};
                	Map.Pins.Add(venuePin);
                
                	// Centres the map on the venue with a 0.3-mile radius.
                	Map.MoveToRegion(MapSpan.FromCenterAndRadius(venuePosition, Distance.FromMiles(0.3)));
	
                	char[] delimetr = { '\n' };
                    // The label text, joined from all spans, is split on newlines to count its
                    // lines. Each line shrinks the map by 2 units.
                    string[] detailLines = lblVenueDetails.FormattedText.ToString().Split(delimetr);
                    if (Device.OS == TargetPlatform.iOS) {
                        // Worked example: a width of 375 with 5 detail lines gives 375 - 10 - 36 -
                        // 10 = 319. Android subtracts a further 55, and other platforms subtract
                        // 160 in place of 36.
                        int mapHeight = (Convert.ToInt32(Content.Width) - 10) - 36 - (detailLines.Length * 2);
                        Map.HeightRequest = mapHeight;
                        Map.WidthRequest = Content.Width;
                    } else if (Device.OS == TargetPlatform.Android) {
                        int mapHeight = ((Convert.ToInt32(Content.Width) - 10) - 36 - 55) - (detailLines.Length * 2);
                        Map.HeightRequest = mapHeight;
                        Map.WidthRequest = Content.Width;
                    } else {
                        int mapHeight = (Convert.ToInt32(Content.Width) - 10) - 160 - (detailLines.Length * 2);
                        Map.HeightRequest = mapHeight;
                        Map.WidthRequest = Content.Width;
                    }
                }
                catch (Exception)
                {
                    // Any exception from parsing, pinning or sizing ends here, and the venue text
                    // already shown stays in place.
                    await DisplayAlert("Alert", "Please enable location service","OK");
                }
            }
        }

        public async void OnGetDirectionClicked(object sender, EventArgs e)
        {
			// Until the venue has loaded there is no destination.
			if (venue == null)
				return;

			if (Device.OS == TargetPlatform.iOS) {
				try
				{
					// Waits up to 10000 ms for a device fix. Any exception from this request or
					// the URL steps ends in the alert below.
					var position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(timeout: 10000);

					// Coordinates are written with the invariant culture, so a decimal comma never
					// makes the pair ambiguous in the URL.
					string fromAddress = position.Latitude.ToString(CultureInfo.InvariantCulture) + ","+ position.Longitude.ToString(CultureInfo.InvariantCulture) ;
					// The venue coordinates go into the URL as stored, without reparsing.
					string toAddress = venue.Latitude + "," + venue.Longitude;

					// Opens Apple Maps with daddr set to the venue and saddr set to the device
					// position.
					Device.OpenUri(new Uri (String.Format("http://maps.apple.com/?daddr={0}&saddr={1}", toAddress, fromAddress)));
				}
				catch (Exception)
				{
                    await DisplayAlert("Alert", "Please enable location service", "OK");
				}
			} else if (Device.OS == TargetPlatform.Android) {
				try
				{
					var locator = Plugin.Geolocator.CrossGeolocator.Current;
					// Asks the plugin for about 50 metres of accuracy before the fix is requested.
					locator.DesiredAccuracy = 50;

					var position = await locator.GetPositionAsync(timeout: 10000);

					string fromAddress = position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + position.Longitude.ToString(CultureInfo.InvariantCulture) + "";
                    string toAddress = venue.Latitude + ","+ venue.Longitude;

					// Opens Google Maps directions from the device position to the venue.
					Device.OpenUri(new Uri (String.Format("http://maps.google.com/?saddr={0}&daddr={1}", fromAddress, toAddress)));
				}
				catch (Exception)
				{
                    await DisplayAlert("Alert", "Please enable location service", "OK");
				}
			} else if (Device.OS == TargetPlatform.WinPhone) {

				try
				{
					string fromAddress = "";
					string toAddress = "";

					var locator = Plugin.Geolocator.CrossGeolocator.Current;
					locator.DesiredAccuracy = 50;

					var position = await locator.GetPositionAsync(timeout: 10000);

					var geoCoder = new Xamarin.Forms.Maps.Geocoder();

					var posoition = new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude);
					// Bing Maps routes between address strings, so both ends are reverse-geocoded;
					// the first candidate address of each is used.
					var fromPossibleAddressess = await geoCoder.GetAddressesForPositionAsync(posoition);
					// Keeps only the first address. If a lookup returns none, that end of the
					// route stays empty.
					foreach (var address in fromPossibleAddressess){
						if (fromAddress == "") fromAddress = address;
					}
					// The venue coordinates are parsed with the invariant culture, as in getVenue.
					var toposoition = new Xamarin.Forms.Maps.Position(Convert.ToDouble(venue.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(venue.Longitude, CultureInfo.InvariantCulture));
					var toPossibleAddressess = await geoCoder.GetAddressesForPositionAsync(toposoition);
					foreach (var address in toPossibleAddressess){
						if (toAddress == "") toAddress = address;
					}

					// The rtp addresses are escaped, so their spaces and line breaks stay inside
					// the value.
					Device.OpenUri(new Uri (String.Format ("bingmaps:?rtp=adr.{0}~adr.{1}", Uri.EscapeDataString(fromAddress), Uri.EscapeDataString(toAddress))));

				}
				catch (Exception)
				{
                    await DisplayAlert("Alert", "Please enable location service","OK");
				}
			}
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Gives the map the content's current width when the page is attached to a parent.
            Map.WidthRequest = Content.Width;
        }

    }
}
