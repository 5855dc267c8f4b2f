/*
 * Tests the social feed, QR scanner, venue, About and competition pages against seeded backend
 * data and HeadlessPlatform, which records opened URIs and dialogs. The environment variables
 * PHOTO_PICKER_DIR and DEVICE_LOCATION supply the picked photo and the device position, and each
 * test that sets one resets it in a finally block. Tests that need an empty history sign in a
 * fresh attendee from TestApp.NewAttendee, and tests that write shared records delete them
 * afterwards. Relaunch restarts the app and waits for the profile page, which lets a test check
 * that state survives a restart. Scans and Answers read stored records through
 * App.ParseApiManagerObject for Common.newUser.ID rather than through the UI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace MultiEventsApp.Tests
{
    // Social feed, QR scanner, venue, About and competition, reached from the menu.
    public class ConferenceTests
    {
        [Fact]
        public void SocialFeedShowsAuthorsSortsAndKeepsLikesAndPostsTextWithPhoto()
        {
            string text = "Post " + Guid.NewGuid().ToString("N");
            // A unique temporary folder holds the one image that PHOTO_PICKER_DIR points the album
            // choice at.
            string photos = Path.Combine(Path.GetTempPath(), "multievents-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(photos);
            byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4/5+BAAX+Av7NCf4kAAAAAElFTkSuQmCC");
            File.WriteAllBytes(Path.Combine(photos, "photo.png"), photo);
            Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", photos);
            try
            {
                TestApp.SignIn();
                TestApp.Menu("Social Feed");
                // A seeded post shows its author's name, looked up from the user who posted it.
                Assert.Equal("Sam Jordan", Feeds().Single(f => f.feed_id == "feed000002").userName);

                // "btn" opens the post page, and the second "btn" sends the text with the chosen
                // photo.
                TestApp.Click("btn");
                TestApp.Type("txtView", text);
                TestApp.Click("btnUploadPhoto");
                TestApp.Answer("Choose from Album");
                TestApp.Click("btn");

                // The new post is first, carries the signed-in user's name, and its image URL
                // serves the same bytes that were picked.
                Assert.IsType<BQSocialFeedPage>(TestApp.Page);
                var post = Feeds().First();
                Assert.Equal((text, "Alex Taylor"), (post.feed_description, post.userName));
                Assert.Equal(photo, TestApp.Run(new HttpClient().GetByteArrayAsync(post.feed_img)));

                // Each click toggles the like between (1, "UNLIKE") and (0, "LIKE"); the third
                // click leaves it liked.
                TestApp.Click(LikeButton(text));
                Assert.Equal((1, "UNLIKE"), Likes(text));
                TestApp.Click(LikeButton(text));
                Assert.Equal((0, "LIKE"), Likes(text));
                TestApp.Click(LikeButton(text));
                TestApp.Tap("stackLayoutPopular");
                // The Popular order must equal the same counts sorted in descending order.
                Assert.Equal(Feeds().Select(f => f.likes_count).OrderByDescending(n => n), Feeds().Select(f => f.likes_count));
                TestApp.Tap("stackLayoutRecent");
                // Recent puts the newest post back on top.
                Assert.Equal(text, Feeds().First().feed_description);

                Relaunch();
                TestApp.Menu("Social Feed");
                // After a restart the post is still liked, so the like was stored and not only
                // shown.
                Assert.Equal((1, "UNLIKE"), Likes(text));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", null);
            }
        }

        // The half-hourly reload stops while another page covers the feed and starts again on return.
        [Fact]
        public void SocialFeedReloadsEveryHalfHourOnlyWhileShown()
        {
            var posts = new List<string>();
            string Post()
            {
                // Post adds an item as a second user and returns its id, which the predicate then
                // looks for in page.feeds.
                posts.Add((string)TestApp.Rest(HttpMethod.Post, "classes/SocialFeed", new { application_id = Constants.Parse_ConferenceID, user_id = "user000002", feed_description = "Half-hour post", feed_img = "" })["objectId"]);
                return posts.Last();
            }
            try
            {
                TestApp.SignIn();
                TestApp.Menu("Social Feed");
                // Captured before the post page covers the feed, so its list can be checked while
                // it is hidden.
                var page = (BQSocialFeedPage)TestApp.Page;
                TestApp.ReloadsEveryHalfHourOnlyWhileShown(() => TestApp.Click("btn"), Post, id => page.feeds.Any(f => f.feed_id == id));
            }
            finally
            {
                foreach (var post in posts)
                    TestApp.Rest(HttpMethod.Delete, "classes/SocialFeed/" + post);
            }
        }

        [Fact]
        public void QrScannerListsScansSavesANewOneAndOpensIt()
        {
            // A unique code with no scheme per run; a fresh attendee makes the list start empty.
            string code = "www.conference.example/stand-" + Guid.NewGuid().ToString("N");
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("QR Scanner");
            Assert.Equal("No scanned QR codes yet.", TestApp.View<Label>("lblNoQRCodeList").Text);
            Assert.True(TestApp.View<Label>("lblNoQRCodeList").IsVisible);

            TestApp.Click("btnScan");
            ((ZXingScannerPage)TestApp.Page).RaiseScanResult(code);
            TestApp.Settle();
            Assert.IsType<BQQRCodeScannerPage>(TestApp.Page);
            Assert.Equal("http://" + code, HeadlessPlatform.OpenedUris.Last().ToString());

            // After a restart the scan is listed from storage; OpenedUris is cleared so Single
            // proves that selecting it opens the link exactly once.
            Relaunch();
            TestApp.Menu("QR Scanner");
            var list = TestApp.View<ListView>("qrScannerListView");
            var scan = ((IEnumerable<BQScannedUrl>)list.ItemsSource).Single();
            Assert.Equal("http://" + code, scan.scanUrl);
            HeadlessPlatform.OpenedUris.Clear();
            list.SelectedItem = scan;
            TestApp.Settle();
            Assert.Equal("http://" + code, HeadlessPlatform.OpenedUris.Single().ToString());
        }

        [Fact]
        public void QrScannerRejectsATextThatIsNoLink()
        {
            TestApp.SignIn();
            TestApp.Menu("QR Scanner");
            // The count is taken first so that the end can show no scan was saved.
            int scans = Scans().Count;

            TestApp.Click("btnScan");
            ((ZXingScannerPage)TestApp.Page).RaiseScanResult("Stand 12");
            TestApp.Settle();

            Assert.Equal("Stand 12", TestApp.Alert);
            TestApp.Answer("OK");

            TestApp.Click("btnScan");
            ((ZXingScannerPage)TestApp.Page).RaiseScanResult("Slides at http stand 12");
            TestApp.Settle();
            Assert.Equal("Slides at http stand 12", TestApp.Alert);
            Assert.Empty(HeadlessPlatform.OpenedUris);
            Assert.Equal(scans, Scans().Count);
        }

        [Fact]
        public void VenueShowsDetailsPinAndDirectionsFromTheDevicePosition()
        {
            // Saved so that the finally block can restore the culture.
            var culture = CultureInfo.CurrentCulture;
            TestApp.SignIn();
            TestApp.Menu("Venue");
            string details = TestApp.View<Label>("lblVenueDetails").FormattedText.ToString();
            Assert.Contains("Contoso Conference Centre", details);
            // The room name sits on a line of its own within the details.
            Assert.Contains("\nRoom A\n", details);
            Assert.Contains("+44 20 7946 0000", details);
            var map = TestApp.View<Map>("Map");
            var pin = map.Pins.Single();
            Assert.Equal(("Contoso Conference Centre", 51.5033, -0.1196), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
            // The map is centred on the venue's pin.
            Assert.Equal(pin.Position, map.VisibleRegion.Center);

            // With no device position, directions only raise an alert.
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            TestApp.Click("btnDirection");
            Assert.Equal("Please enable location service", TestApp.Alert);
            TestApp.Answer("OK");

            // The position is given as "latitude,longitude"; the route URL uses it as saddr and
            // the pin as daddr.
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "51.5007,-0.1246");
            try
            {
                TestApp.Click("btnDirection");
                Assert.Equal("http://maps.google.com/?saddr=51.5007,-0.1246&daddr=51.5033,-0.1196", HeadlessPlatform.OpenedUris.Last().ToString());

                // A device that writes a decimal comma gets the same pin and route.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Opening About and then Venue again rebuilds the venue page, so its coordinates
                // are read under the new culture.
                TestApp.Menu("About");
                TestApp.Menu("Venue");
                var position = TestApp.View<Map>("Map").Pins.Single().Position;
                Assert.Equal((51.5033, -0.1196), (position.Latitude, position.Longitude));
                TestApp.Click("btnDirection");
                Assert.Equal("http://maps.google.com/?saddr=51.5007,-0.1246&daddr=51.5033,-0.1196", HeadlessPlatform.OpenedUris.Last().ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            }
        }

        [Fact]
        public void VenueWithoutARoomNameShowsItsDetails()
        {
            var venue = TestApp.Find("Venue", "application_id", Constants.Parse_ConferenceID).Single();
            // The Parse operation Delete removes the roomname field, and the finally block puts
            // the saved value back.
            TestApp.Rest(HttpMethod.Put, "classes/Venue/" + venue["objectId"], new { roomname = new { __op = "Delete" } });
            try
            {
                TestApp.SignIn();
                TestApp.Menu("Venue");
                // The details still appear when the venue has no room name.
                Assert.True(TestApp.WaitFor(() => TestApp.View<Label>("lblVenueDetails").FormattedText != null));
                Assert.Contains("Contoso Conference Centre", TestApp.View<Label>("lblVenueDetails").FormattedText.ToString());
            }
            finally
            {
                TestApp.Rest(HttpMethod.Put, "classes/Venue/" + venue["objectId"], new { roomname = (string)venue["roomname"] });
            }
        }

        [Fact]
        public void AboutShowsConferenceTextAndFloorPlans()
        {
            TestApp.SignIn();
            TestApp.Menu("About");
            Assert.StartsWith("The Contoso Business Conference brings colleagues", TestApp.View<Label>("lblAboutContent").Text);
            var plans = TestApp.View<StackLayout>("floorPlanStack").Children;
            Assert.Equal(new[] { "Ground Floor", "First Floor", "Second Floor" }, plans.OfType<Label>().Select(l => l.Text));
            // Labels and images alternate in the stack, so child 1 is the image of the first plan.
            Assert.Equal("http://conference.example/floorplans/ground-floor.png", ((UriImageSource)((Image)plans[1]).Source).Uri.ToString());
        }

        [Fact]
        public void CompetitionAnswersAreSavedOnceAndShowAsAnsweredOnReturn()
        {
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("Competition");
            Assert.StartsWith("Q5: When it comes to ‘CURIOSITY’", TestApp.View<Label>("lblQuestion5").Text);
            // Picker i gets index i, and the stored answers "1" to "5" show that the item at index
            // i reads i.
            for (int i = 1; i <= 5; i++)
                TestApp.View<Picker>("pickerDD" + i).SelectedIndex = i;
            TestApp.Click("btnAns5");
            Assert.Equal("Would you like to submit answer", TestApp.Alert);
            TestApp.Answer("Yes");
            // A second submit after answering shows no new dialog, so answers are sent only once.
            int dialogs = HeadlessPlatform.Dialogs.Count;
            TestApp.Click("btnAns5");
            Assert.Equal(dialogs, HeadlessPlatform.Dialogs.Count);

            // Leaving and coming back shows the saved choices with every picker disabled.
            TestApp.Menu("Venue");
            TestApp.Menu("Competition");
            for (int i = 1; i <= 5; i++)
            {
                var picker = TestApp.View<Picker>("pickerDD" + i);
                Assert.Equal((i.ToString(), false), (picker.Items[picker.SelectedIndex], picker.IsEnabled));
            }
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Answers().OrderBy(a => a.answerSelected).Select(a => a.answerSelected));
        }

        // An answer the server does not store is reported, stays open and goes with the next submit.
        [Fact]
        public void CompetitionAnswersNotStoredStayOpenAndAreSentAgain()
        {
            const string schema = "schemas/CompetitionQuestionsAnswer";
            // The class permissions are saved so that the finally block can restore them.
            var permissions = (JObject)TestApp.Rest(HttpMethod.Get, schema)["classLevelPermissions"];
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("Competition");
            for (int i = 1; i <= 5; i++)
                TestApp.View<Picker>("pickerDD" + i).SelectedIndex = i;
            // A deep clone keeps the saved copy unchanged, and an empty create entry stops new
            // records being stored.
            var closed = (JObject)permissions.DeepClone();
            closed["create"] = new JObject();
            TestApp.Rest(HttpMethod.Put, schema, new { classLevelPermissions = closed });
            try
            {
                TestApp.Click("btnAns5");
                TestApp.Answer("Yes");
                // One "Please try again." alert comes for each of the five answers.
                for (int i = 1; i <= 5; i++)
                {
                    Assert.Equal("Please try again.", TestApp.Alert);
                    TestApp.Answer("OK");
                }
            }
            finally
            {
                TestApp.Rest(HttpMethod.Put, schema, new { classLevelPermissions = permissions });
            }
            // The pickers stay open and nothing is stored.
            Assert.True(TestApp.View<Picker>("pickerDD1").IsEnabled);
            Assert.Empty(Answers());

            // The same choices are sent again after permissions are restored, and all five are
            // stored.
            TestApp.Click("btnAns5");
            TestApp.Answer("Yes");
            Assert.Equal(5, Answers().Count);
            Assert.False(TestApp.View<Picker>("pickerDD5").IsEnabled);
        }

        [Fact]
        public void CompetitionSendsNothingUntilAllAreAnsweredAndConfirmed()
        {
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("Competition");
            // Only four of the five pickers are set.
            for (int i = 1; i <= 4; i++)
                TestApp.View<Picker>("pickerDD" + i).SelectedIndex = 2;
            TestApp.Click("btnAns5");
            Assert.Equal("Please select all answers.", TestApp.Alert);
            TestApp.Answer("Ok");

            TestApp.View<Picker>("pickerDD5").SelectedIndex = 2;
            TestApp.Click("btnAns5");
            // Declining the confirmation sends nothing and leaves the pickers open.
            TestApp.Answer("No");

            Assert.True(TestApp.View<Picker>("pickerDD1").IsEnabled);
            Assert.Empty(Answers());
        }

        // The next launch of the signed-in app, once its profile page has loaded.
        static void Relaunch()
        {
            // Waits until the profile page has filled in the user's name.
            TestApp.Launch();
            TestApp.WaitFor(() => TestApp.Page is BQUserProfile && TestApp.View<Label>("lblFullName").Text != null);
        }

        static List<BQScannedUrl> Scans() => TestApp.Run(App.ParseApiManagerObject.GetPreviousScanListAsync(Common.newUser.ID));

        static List<BQUserCompetitionAns> Answers() => TestApp.Run(App.ParseApiManagerObject.IsAlreadyAnsweredAsyncNew(Common.newUser.ID));

        /// <summary>
        /// The feed list is read in display order.
        /// </summary>
        static List<BQSocialFeed> Feeds() => ((IEnumerable<BQSocialFeed>)TestApp.View<ListView>("lstView").ItemsSource).ToList();

        static (int, string) Likes(string text) => (Feeds().Single(f => f.feed_description == text).likes_count, LikeButton(text).Text);

        static Button LikeButton(string text)
        {
            // The post texts used are unique per run, so First finds the post's own row.
            var cell = (ViewCell)TestApp.View<ListView>("lstView").TemplatedItems.First(c => ((BQSocialFeed)c.BindingContext).feed_description == text);
            return TestApp.Descendants(cell.View).OfType<Button>().Single();
        }
    }
}
