/*
 * Runs a profile screen that loads the current user, the conference and the venue through
 * App.ParseApiManagerObject, then fills labels, editors, a day countdown and a travel accordion
 * from that data. The constructor wires the tap and text handlers and starts getUserProfile
 * without awaiting it. getUserProfile fills Common.newUser, conferenceDetails and venueDetails and
 * only then calls updateViews, which reads all three. Common.newUser is the shared state: both
 * save handlers copy the editor text into it, send it with UpdateUserProfile and call updateViews
 * again, which disables buttons and locks editors once values are present. The profile picture is
 * changed through an action sheet that uploads camera or album bytes, or clears the portrait by
 * uploading nulls.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using MultiEventsApp.Helpers;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Connectivity;

namespace MultiEventsApp
{
    public partial class BQUserProfile : BQParentPage
    {
        /// <summary>
        /// Replaced in getUserProfile by the result of GetConferenceDetailsAsync; updateViews reads
        /// its start date and event name.
        /// </summary>
        BQConferenceDetails conferenceDetails = new BQConferenceDetails();
        /// <summary>
        /// Replaced in getUserProfile and then forced to have non-null VenueName, RoomName and
        /// Address, so the venue spans built in updateViews get string text.
        /// </summary>
        BQVenue venueDetails = new BQVenue();
        /// <summary>
        /// Starts as "fail" and is overwritten only with the string that UploadUserPortrait returns
        /// inside savePhoto.
        /// </summary>
        string uploadStatus = "fail";
        /// <summary>
        /// getUserProfile is async void, so the constructor does not wait for it; every handler
        /// below is attached while the profile is still loading, and updateViews fills the views
        /// later.
        /// </summary>
        public BQUserProfile()
        {
            InitializeComponent();

            getUserProfile();

            // The five accordion headers pass positions 1 to 5 to handleAccordion, which opens the
            // matching content block and closes the other four.
            var byAirTap = new TapGestureRecognizer();
            byAirTap.Tapped += (s, e) =>
            {
                handleAccordion(1);
            };
            stackLayoutByAir.GestureRecognizers.Add(byAirTap);

            var byRailTap = new TapGestureRecognizer();
            byRailTap.Tapped += (s, e) =>
            {
                handleAccordion(2);
            };
            stackLayoutByRail.GestureRecognizers.Add(byRailTap);

            var byCoachTap = new TapGestureRecognizer();
            byCoachTap.Tapped += (s, e) =>
            {
                handleAccordion(3);
            };
            stackLayoutByCoach.GestureRecognizers.Add(byCoachTap);

            var byRoadTap = new TapGestureRecognizer();
            byRoadTap.Tapped += (s, e) =>
            {
                handleAccordion(4);
            };
            stackLayoutByRoad.GestureRecognizers.Add(byRoadTap);

            var carParkingTap = new TapGestureRecognizer();
            carParkingTap.Tapped += (s, e) =>
            {
                handleAccordion(5);
            };
            stackLayoutCarParking.GestureRecognizers.Add(carParkingTap);

            // Each link handler hides the error panel first, so an old connectivity message goes
            // away as soon as a tap succeeds, and shows it again with the no-connection text when
            // offline.
            var emailTap = new TapGestureRecognizer();
            emailTap.Tapped += (s, e) =>
            {
                stackLayoutError.IsVisible = false;
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The label text is used as the address, so the mail client opens addressed to
                    // whatever hyperlinkEmail shows.
                    Device.OpenUri(new Uri("mailto:" + hyperlinkEmail.Text));
                }
                else {
                    stackLayoutError.IsVisible = true;
                    lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
                }
            };
            hyperlinkEmail.GestureRecognizers.Add(emailTap);

            var nationalExpressTap = new TapGestureRecognizer();
            nationalExpressTap.Tapped += (s, e) =>
            {
                stackLayoutError.IsVisible = false;
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The label text must be an absolute URI; new Uri throws on anything else.
                    Device.OpenUri(new Uri(hyperlinkNationalExpress.Text));
                }
                else {
                    stackLayoutError.IsVisible = true;
                    lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
                }
            };
            hyperlinkNationalExpress.GestureRecognizers.Add(nationalExpressTap);

            var nationalRailTap = new TapGestureRecognizer();
            nationalRailTap.Tapped += (s, e) =>
            {
                stackLayoutError.IsVisible = false;
                if (CrossConnectivity.Current.IsConnected)
                {
                    Device.OpenUri(new Uri(hyperlinkNationalRail.Text));
                }
                else {
                    stackLayoutError.IsVisible = true;
                    lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
                }
            };
            hyperlinkNationalRail.GestureRecognizers.Add(nationalRailTap);

            // btnNext saves the about-me text and btnSave saves the leadership qualities; both
            // also send the other editors' current text, because both copy all four editors into
            // Common.newUser.
            btnNext.Clicked += OnSaveAboutMeClicked;

            btnSave.Clicked += OnSaveLeadershipClicked;

            UriImageSource imageUrl = new UriImageSource
            {
                Uri = new Uri("http://upload.wikimedia.org/wikipedia/commons/5/55/Tamarin_portrait.JPG"),
                CachingEnabled = true,
                CacheValidity = new System.TimeSpan(5, 0, 0, 0)
            };

            // Border and layout settings for the portrait are set here so the image looks the same
            // before updateViews assigns a loaded portrait.
            imgProfilePic.BorderColor = Color.White;
            imgProfilePic.BorderThickness = 3;
            imgProfilePic.Aspect = Aspect.AspectFill;
            imgProfilePic.HorizontalOptions = LayoutOptions.Center;
            // Tapping the portrait opens the action sheet that takes, picks or removes the
            // picture.
            var profileTapGestureRecognizer = new TapGestureRecognizer();
            profileTapGestureRecognizer.Tapped += (s, e) =>
            {
                openActionSheet();
            };
            imgProfilePic.GestureRecognizers.Add(profileTapGestureRecognizer);

            // These handlers cap the about-me editor at 500 characters and each quality editor at
            // 100.
            txtView.TextChanged += txtView_OnTextChanged;

            txtfql1.TextChanged += txtfql1_OnTextChanged;

            txtfql2.TextChanged += txtfql2_OnTextChanged;

            txtfql3.TextChanged += txtfql3_OnTextChanged;

            // Only the date part of the value that Common.ConvertTime returns for the current time
            // is compared, so the time of day plays no part.
            var _dateComparision = Common.ConvertTime(DateTime.Now);

            // The pledge section shows from 2 February 2017 on.
            if (_dateComparision.Date >= new DateTime(2017, 2, 2))
            {
                pledgeStacklayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Removes the last character when the text is over 500 characters. Setting entry.Text
        /// raises TextChanged again, so the handler repeats until the limit is met: pasting 503
        /// characters trims to 502, then 501, then 500.
        /// </summary>
        public void txtView_OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Editor;
            var val = entry.Text;
            if (val.Length > 500)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }

        /// <summary>
        /// Same trimming as txtView_OnTextChanged with a 100-character limit, for the first
        /// leadership quality.
        /// </summary>
        public void txtfql1_OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Editor;
            var val = entry.Text;
            if (val.Length > 100)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }

        /// <summary>
        /// Same 100-character trimming, for the second leadership quality.
        /// </summary>
        public void txtfql2_OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Editor;
            var val = entry.Text;
            if (val.Length > 100)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }

       
        /// <summary>
        /// Same 100-character trimming, for the third leadership quality.
        /// </summary>
        public void txtfql3_OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Editor;
            var val = entry.Text;
            if (val.Length > 100)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the search box each time the page shows, so returning from the search results
            // starts with an empty query.
            searchProfileControl.Text = "";
        }
        /// <summary>
        /// Initialize is awaited before the camera checks, because IsCameraAvailable and the take
        /// and pick calls are read from CrossMedia.Current after it.
        /// </summary>
        public async void openActionSheet()
        {
            await CrossMedia.Current.Initialize();
            // "Cancel" is the cancel button and "Remove" the destructive button; the result is the
            // tapped button's text, or null when the sheet is dismissed. "Cancel" matches none of
            // the branches below, so it does nothing.
            string action = await DisplayActionSheet("Options", "Cancel", "Remove", new string[]
                {
                    "Take Photo",
					"Choose from Album"
				}
            );
            if (action != null)
            {
                if (action == "Take Photo")
                {
                    // Both checks must pass: a device with a camera that cannot take photos
                    // through the plugin also gets the alert and returns.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No Camera", ":( No camera available.", "OK");
                        return;
                    }
                    // The photo is captured at the custom size 10 with compression quality 92; the
                    // album branch passes the same settings.
                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        PhotoSize = PhotoSize.Custom,
                        CustomPhotoSize = 10,
                        CompressionQuality = 92
                    });
                    // A null file means the user backed out of the camera, so nothing is uploaded
                    // and the current picture stays.
                    if (file == null)
                    {
                        return;
                    }
                    // The spinner covers the upload; MenuClicked reads its visibility, so the side
                    // menu cannot be opened until the upload call returns.
                    activityIndicaor.IsVisible = true;
                    byte[] data = await ReadByteArrayFromImage(file);
                    await App.ParseApiManagerObject.UploadUserPortrait(Common.newUser, file.Path, data);
                    
                    activityIndicaor.IsVisible = false;
                    // The new picture is shown from the local file only after the upload call
                    // returns; the upload's result is not checked.
                    imgProfilePic.Source = ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    });
                }
                else if (action == "Choose from Album")
                {
                    var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Custom,
                        CustomPhotoSize = 10,
                        CompressionQuality = 92
                    });
                    if (file == null)
                    {
                        return;
                    }
                    activityIndicaor.IsVisible = true;
                    byte[] data = await ReadByteArrayFromImage(file);
                    await App.ParseApiManagerObject.UploadUserPortrait(Common.newUser, file.Path, data);
                    activityIndicaor.IsVisible = false;
                    imgProfilePic.Source = ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    });
                }
                else if (action == "Remove")
                {
                    // A throwaway Image is used only to build the platform-specific placeholder
                    // source, which is copied to imgProfilePic below.
                    Image imgPlaceholderImage = new Image();

                    imgPlaceholderImage.Aspect = Aspect.AspectFit;

                    // Android and iOS load the resource name without extension, while WinPhone
                    // needs the file name with ".png".
                    if (Device.OS == TargetPlatform.Android)
                    {
                        imgPlaceholderImage.Source = ImageSource.FromFile("placeholdercontact");
                    }
                    else if (Device.OS == TargetPlatform.iOS)
                    {
                        imgPlaceholderImage.Source = ImageSource.FromFile("placeholdercontact");
                    }
                    else if (Device.OS == TargetPlatform.WinPhone)
                    {
                        imgPlaceholderImage.Source = ImageSource.FromFile("placeholdercontact.png");
                    }
                    activityIndicaor.IsVisible = true;
                    imgProfilePic.Source = imgPlaceholderImage.Source;

                    // Passing null for both the path and the data is how removal is sent to the
                    // server.
                    await App.ParseApiManagerObject.UploadUserPortrait(Common.newUser, null, null);

                    activityIndicaor.IsVisible = false;

                }
            }
        }




        /// <summary>
        /// Copies the whole file stream into memory and returns it as one array; the array is as
        /// large as the file.
        /// </summary>
        public async Task<byte[]> ReadByteArrayFromImage(MediaFile file)
        {
            byte[] ImageData;

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                // The file stream is disposed as soon as it has been copied, before the array is
                // taken from the memory stream.
                using (var stream = file.GetStream())
                    stream.CopyTo(memoryStream);
                ImageData = memoryStream.ToArray();
            }


            return ImageData;
        }

        /// <summary>
        /// Uploads a portrait from the given path and bytes while the spinner shows, and stores the
        /// returned status in uploadStatus.
        /// </summary>
        public async void savePhoto(string url, byte[] data)
        {
            activityIndicaor.IsVisible = true;
            
            uploadStatus = await App.ParseApiManagerObject.UploadUserPortrait(Common.newUser, url, data);
            activityIndicaor.IsVisible = false;
        }

        /// <summary>
        /// Loads all data the page needs, then draws it. The page content and the side menu are
        /// disabled while the calls run, so no handler acts on a half-filled Common.newUser.
        /// </summary>
        public async void getUserProfile()
        {

            Content.IsEnabled = false;
            activityIndicaor.IsVisible = true;
            menuStack.IsEnabled = false;
            // A fresh BQUser is assigned before GetUserDetails fills it, so each load replaces the
            // shared user instead of merging into the previous one.
            Common.newUser = new BQUser();
            await App.ParseApiManagerObject.GetUserDetails(Common.newUser);

            conferenceDetails = await App.ParseApiManagerObject.GetConferenceDetailsAsync(Constants.Parse_ConferenceID);

            

            venueDetails = await App.ParseApiManagerObject.GetVenueDetailsAsync(Constants.Parse_ConferenceID);
            // Null venue fields are turned into empty strings, and a missing venue becomes an
            // empty BQVenue, because updateViews builds spans from VenueName and Address.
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
            else { 
                venueDetails = new BQVenue();
                venueDetails.VenueName = "";
                venueDetails.RoomName = "";
                venueDetails.Address = "";
            }

            // The user search with an empty query runs only when a connection exists; its result
            // is not used here.
            if (CrossConnectivity.Current.IsConnected)
            {
                await RestApi.SearchUser("");
            }
            // updateViews runs only after all the awaited calls above, since it reads
            // Common.newUser, conferenceDetails and venueDetails.
            updateViews();
            Content.IsEnabled = true;
            activityIndicaor.IsVisible = false;

        }

        /// <summary>
        /// Copies Common.newUser, conferenceDetails and venueDetails into the views and sets which
        /// buttons and editors are usable. It runs after the load and after each save, so it also
        /// re-applies the lock rules each time.
        /// </summary>
        public void updateViews()
        {
            // The menu is enabled here because getUserProfile disabled it during loading.
            menuStack.IsEnabled = true;
            btnNext.IsEnabled = true;
            // btnNext is enabled and then disabled again when about-me text exists, so about-me
            // can be saved only while it is empty, or after abtMeEditClicked re-enables the
            // button.
            if (Common.newUser.userInformation.aboutMe != "")
            {
                btnNext.IsEnabled = false;
            }
            // Any non-empty quality disables btnSave; this method only ever disables it, so a
            // disabled btnSave stays disabled across later calls.
            if (Common.newUser.userInformation.leadershipQuality1 != "" || Common.newUser.userInformation.leadershipQuality2 != "" || Common.newUser.userInformation.leadershipQuality3 != "")
            {
                btnSave.IsEnabled = false;
            }
            lblFullName.Text = Common.newUser.Name;
            lblEmailAdddress.Text = Common.newUser.Email;



            // An empty function is left out, giving three lines; otherwise four. For example
            // function "", JobRole "Manager", Division "North", StoreNumber "12" gives
            // "Manager\nNorth\n12".
            if (Common.newUser.userFunction.function == "")
            {
                lblOther.Text = Common.newUser.userFunction.JobRole + "\n" + Common.newUser.userFunction.Division + "\n" + Common.newUser.userFunction.StoreNumber;
            }
            else
            {
                lblOther.Text = Common.newUser.userFunction.function + "\n" + Common.newUser.userFunction.JobRole + "\n" + Common.newUser.userFunction.Division + "\n" + Common.newUser.userFunction.StoreNumber;
            }

            // Each non-empty accommodation part is added with a trailing newline, except the post
            // code, which ends the text. Name "Hotel" and PostCode "AB1" with empty address lines
            // give "Hotel\nAB1".
            string address = "";
            if (Common.newUser.userAccomodation.Name != "")
            {
                address = address + Common.newUser.userAccomodation.Name + "\n";
            }
            if (Common.newUser.userAccomodation.AddressLine1 != "")
            {
                address = address + Common.newUser.userAccomodation.AddressLine1 + "\n";
            }
            if (Common.newUser.userAccomodation.AddressLine2 != "")
            {
                address = address + Common.newUser.userAccomodation.AddressLine2 + "\n";
            }
            if (Common.newUser.userAccomodation.AddressLine3 != "")
            {
                address = address + Common.newUser.userAccomodation.AddressLine3 + "\n";
            }
            if (Common.newUser.userAccomodation.PostCode != "")
            {
                address = address + Common.newUser.userAccomodation.PostCode;
            }
            lblYourAccommodation.Text = address;
            // When every part is empty the label shows a fallback message instead of a blank.
            if (address == "") {
                lblYourAccommodation.Text = "Please check back at a later date for detail on your accommodation.";
            }
            txtView.Text = Common.newUser.userInformation.aboutMe;
            txtfql1.Text = Common.newUser.userInformation.leadershipQuality1;
            txtfql2.Text = Common.newUser.userInformation.leadershipQuality2;
            txtfql3.Text = Common.newUser.userInformation.leadershipQuality3;

            // The editors are made editable first and then locked below if any quality already has
            // text, so each call starts from the same state.
            StackLayout_1.IsEnabled = true;
            StackLayout_2.IsEnabled = true;
            StackLayout_3.IsEnabled = true;
            txtfql1.InputTransparent = false;
            txtfql2.InputTransparent = false;
            txtfql3.InputTransparent = false;

            // The flag becomes true as soon as any one quality has text. A single filled quality
            // therefore locks all three editors, which enforces save-once.
            var anyQualityFilled = false;
            if (txtfql1.Text.Length > 0 || txtfql2.Text.Length > 0 || txtfql3.Text.Length > 0)
            {
                anyQualityFilled = true;
            }

            if (anyQualityFilled)
            {
                txtfql1.InputTransparent = true;
                txtfql2.InputTransparent = true;
                txtfql3.InputTransparent = true;

                StackLayout_1.IsEnabled = false;
                StackLayout_2.IsEnabled = false;
                StackLayout_3.IsEnabled = false;
            }

            // The portrait is loaded only when a URL is stored; an empty value leaves the current
            // picture in place.
            if (Common.newUser.userPortraitUrl != "")
            {
                // Passing the URL through Uri and taking AbsoluteUri gives the normalized, escaped
                // form of the address before it is used as the image source.
                string fixedUri = new Uri(Common.newUser.userPortraitUrl).AbsoluteUri;
                // The downloaded image is cached for five days, so later visits reuse it instead
                // of fetching it again.
                UriImageSource imageUrl = new UriImageSource
                {
                    Uri = new Uri(fixedUri),
                    CachingEnabled = true,
                    CacheValidity = new System.TimeSpan(5, 0, 0, 0)
                };

                imgProfilePic.BorderColor = Color.White;
                imgProfilePic.BorderThickness = 3;
                imgProfilePic.Aspect = Aspect.AspectFill;
                imgProfilePic.HorizontalOptions = LayoutOptions.Center;

                // The image source is assigned on the main thread so the view change happens on
                // the UI thread.
                Device.BeginInvokeOnMainThread(()=> {
                    imgProfilePic.Source = imageUrl;
                });
            }



            DateTime conferenceStartDate;
            DateTime conferenceEndDate;
            conferenceStartDate = conferenceDetails.StartDateTime;
            conferenceEndDate = conferenceDetails.EndDateTime;
            var fsDaysToGo = new FormattedString();
            // DaysBetween truncates toward zero, so 2.9 days before the start gives 2 and half a
            // day after it gives 0. A value of 0 or less hides the countdown bar.
            var nrDays = DaysBetween(DateTime.Now, conferenceStartDate).ToString();
            if (Convert.ToInt16(nrDays) <= 0)
            {
                topStacklayout.IsVisible = false;
            }
            // The countdown label is built from two spans, the number and then the "DAY(S) TO GO"
            // text, each with its own font and size per platform.
            fsDaysToGo.Spans.Add(new Span
            {
                Text = nrDays + " ",
                ForegroundColor = Color.FromHex("#ffffff"),
                FontFamily = Device.OnPlatform(
                   iOS: "Kingfisher-Bold",
                   Android: "Kingfisher-Bold.otf#Kingfisher-Bold",
                   WinPhone: @"\Assets\Fonts\Kingfisher-Bold.otf#Kingfisher"),
                FontSize = Device.OnPlatform(21, 21, 25)
            });
            fsDaysToGo.Spans.Add(new Span
            {
                Text = "DAY(S) TO GO",
                ForegroundColor = Color.FromHex("#ffffff"),
                FontFamily = Device.OnPlatform(
                   iOS: "ArialMT",
                   Android: "arial.ttf#arial",
                   WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(19, 19, 23)
            });

            lblTopTitle.FormattedText = fsDaysToGo;
            lblTopTitle.VerticalTextAlignment = TextAlignment.Center;

            var fsEventDetails = new FormattedString();


            // The event name, then a line break, then two fixed lines of registration and closing
            // times, are joined into one formatted label.
            fsEventDetails.Spans.Add(new Span
            {
                Text = conferenceDetails.EventName,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "Arial-BoldMT",
                              Android: "arial-bold.ttf#arial-bold",
                              WinPhone: @"\Assets\Fonts\arial-bold.ttf#arial"),
                FontSize = Device.OnPlatform(18, 18, 21)
            });
            fsEventDetails.Spans.Add(new Span
            {
                Text = System.Environment.NewLine,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "Arial-BoldMT",
                              Android: "arial-bold.ttf#arial-bold",
                              WinPhone: @"\Assets\Fonts\arial-bold.ttf#arial"),
                FontSize = Device.OnPlatform(18, 18, 21)
            });
            fsEventDetails.Spans.Add(new Span
            {
                Text = "Registration open from 10:30 – 12:00 midday on Wednesday 1 February",
                ForegroundColor = Color.FromHex("#3c3c3c"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });
            fsEventDetails.Spans.Add(new Span
            {
                Text = System.Environment.NewLine,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "Arial-BoldMT",
                              Android: "arial-bold.ttf#arial-bold",
                              WinPhone: @"\Assets\Fonts\arial-bold.ttf#arial"),
                FontSize = Device.OnPlatform(18, 18, 21)
            });
            fsEventDetails.Spans.Add(new Span
            {
                Text = "Event closes 16:00 on Thursday 2 February",
                ForegroundColor = Color.FromHex("#3c3c3c"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });
            lblTitle.FormattedText = fsEventDetails;

            var fsVenueDetails = new FormattedString();


            // The venue name and address, each followed by a line break; the earlier null handling
            // makes both at least empty strings.
            fsVenueDetails.Spans.Add(new Span
            {
                Text = venueDetails.VenueName,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });
            fsVenueDetails.Spans.Add(new Span
            {
                Text = System.Environment.NewLine,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });
            fsVenueDetails.Spans.Add(new Span
            {
                Text = venueDetails.Address,
                ForegroundColor = Color.FromHex("#3c3c3c"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });
            fsVenueDetails.Spans.Add(new Span
            {
                Text = System.Environment.NewLine,
                ForegroundColor = Color.FromHex("#3C3C3C"),
                FontFamily = Device.OnPlatform(
                              iOS: "ArialMT",
                              Android: "arial.ttf#arial",
                              WinPhone: @"\Assets\Fonts\arial.ttf#arial"),
                FontSize = Device.OnPlatform(13, 13, 17)
            });

            lblSubTitle.FormattedText = fsVenueDetails;

            // All five accordion sections start collapsed after each refresh, including after a
            // save.
            stackLayoutByAirContent.IsVisible = false;
            stackLayoutByRailContent.IsVisible = false;
            stackLayoutByCoachContent.IsVisible = false;
            stackLayoutByRoadContent.IsVisible = false;
            stackLayoutCarParkingContent.IsVisible = false;
        }

        /// <summary>
        /// Copies all four editors into Common.newUser and saves them. Null editor text becomes ""
        /// first, because updateViews compares these fields with "" and reads their Length.
        /// </summary>
        async void OnSaveAboutMeClicked(object sender, EventArgs e)
        {

            if (txtView.Text == null)
            {
                txtView.Text = "";
            }

            if (txtfql1.Text == null)
            {
                txtfql1.Text = "";
            }


            if (txtfql2.Text == null)
            {
                txtfql2.Text = "";
            }

            if (txtfql3.Text == null)
            {
                txtfql3.Text = "";
            }

            // The qualities are saved too, so typing qualities and pressing btnNext stores them
            // without the confirmation that btnSave asks for.
            Common.newUser.userInformation.aboutMe = txtView.Text;
            Common.newUser.userInformation.leadershipQuality1 = txtfql1.Text;
            Common.newUser.userInformation.leadershipQuality2 = txtfql2.Text;
            Common.newUser.userInformation.leadershipQuality3 = txtfql3.Text;


            var apiResult = await App.ParseApiManagerObject.UpdateUserProfile(Common.newUser);

            // updateViews runs next and disables btnNext whenever aboutMe is non-empty, so the
            // button ends up disabled after a non-empty save even when the result is not
            // "Success".
            if (apiResult == "Success")
            {
                btnNext.IsEnabled = false;
            }
            updateViews();
        }
        /// <summary>
        /// Asks for confirmation, then saves all four editors the same way as OnSaveAboutMeClicked.
        /// "NO" returns false and leaves everything unchanged.
        /// </summary>
        async void OnSaveLeadershipClicked(object sender, EventArgs e)
        {

            var answer = await this.DisplayAlert("Alert", "You can save your leadership qualities only once. Are you sure you want to continue?", "YES", "NO");
            if (answer)
            {


                // Null editor text is set to "" for the same reason as in the about-me save.
                if (txtView.Text == null)
                {
                    txtView.Text = "";
                }

                if (txtfql1.Text == null)
                {
                    txtfql1.Text = "";
                }


                if (txtfql2.Text == null)
                {
                    txtfql2.Text = "";
                }

                if (txtfql3.Text == null)
                {
                    txtfql3.Text = "";
                }

                Common.newUser.userInformation.aboutMe = txtView.Text;
                Common.newUser.userInformation.leadershipQuality1 = txtfql1.Text;
                Common.newUser.userInformation.leadershipQuality2 = txtfql2.Text;
                Common.newUser.userInformation.leadershipQuality3 = txtfql3.Text;

                // The save result is not read; updateViews then locks the quality editors if any
                // of them has text.
                await App.ParseApiManagerObject.UpdateUserProfile(Common.newUser);

                updateViews();
            }
        }


        /// <summary>
        /// Opens the search results page with whatever is in the search box, which may be empty.
        /// </summary>
        public async void CallSearchPage(object sender, EventArgs e)
        {
            string searchText = searchProfileControl.Text;
            await this.Navigation.PushAsync(new BQSearchResultPage(searchText));
        }

        /// <summary>
        /// Returns the whole days from startDate to endDate; a later start gives a negative count.
        /// </summary>
        public int DaysBetween(System.DateTime startDate, DateTime endDate)
        {
            // The cast drops the fraction toward zero, so -0.5 days becomes 0 and 1.99 days
            // becomes 1.
            return (int)(endDate.Subtract(startDate).TotalDays);


        }

        /// <summary>
        /// Returns the English ordinal suffix for a day of the month; only 1, 21 and 31 get "st", 2
        /// and 22 "nd", and 3 and 23 "rd".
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
                // Every other day falls through to "th", which covers 11, 12 and 13 as well as 4
                // to 20 and 24 to 30.
                default:
                    return "th";
            }
        }
        /// <summary>
        /// Opens one accordion section and closes the rest; the open one gets the down arrow and
        /// the others the left arrow. A position outside 1 to 5 changes nothing.
        /// </summary>
        private async void handleAccordion(int position)
        {


            // Positions 1 to 5 map to air, rail, coach, road and car parking, matching the tap
            // handlers set up in the constructor.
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

                // Fades arrow_by_air to full opacity over 750 ms with linear easing.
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

                await arrow_by_air.FadeTo(1, 750, Easing.Linear);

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

                await arrow_by_air.FadeTo(1, 750, Easing.Linear);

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

                await arrow_by_air.FadeTo(1, 750, Easing.Linear);

            }
            else if(position == 5)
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

                await arrow_by_air.FadeTo(1, 750, Easing.Linear);
            }
        }
        /// <summary>
        /// Opens the side menu only while the spinner is hidden, so the menu stays closed during
        /// loading and uploads.
        /// </summary>
        public void MenuClicked(object sender, EventArgs e)
        {
            if (!activityIndicaor.IsVisible)
            {
                Common.menuPage.IsPresented = true;
            }
        }


        /// <summary>
        /// Makes the about-me editor editable again, focuses it and re-enables btnNext, which
        /// undoes the lock that updateViews applies once about-me has text.
        /// </summary>
        public void abtMeEditClicked(object sender, EventArgs e)
        {
            txtView.IsEnabled = true;
            txtView.Focus();
            btnNext.IsEnabled = true;
        }

        public void BackClicked(object sender, EventArgs e)
        {
        }
    }
}
