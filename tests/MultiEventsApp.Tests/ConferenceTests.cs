using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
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
            string photos = Path.Combine(Path.GetTempPath(), "multievents-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(photos);
            byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4/5+BAAX+Av7NCf4kAAAAAElFTkSuQmCC");
            File.WriteAllBytes(Path.Combine(photos, "photo.png"), photo);
            Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", photos);
            try
            {
                TestApp.SignIn();
                TestApp.Menu("Social Feed");
                Assert.Equal("Sam Jordan", Feeds().Single(f => f.feed_id == "feed000002").userName);

                TestApp.Click("btn");
                TestApp.Type("txtView", text);
                TestApp.Click("btnUploadPhoto");
                TestApp.Answer("Choose from Album");
                TestApp.Click("btn");

                Assert.IsType<BQSocialFeedPage>(TestApp.Page);
                var post = Feeds().First();
                Assert.Equal((text, "Alex Taylor"), (post.feed_description, post.userName));
                Assert.Equal(photo, TestApp.Run(new HttpClient().GetByteArrayAsync(post.feed_img)));

                TestApp.Click(LikeButton(text));
                Assert.Equal((1, "UNLIKE"), Likes(text));
                TestApp.Click(LikeButton(text));
                Assert.Equal((0, "LIKE"), Likes(text));
                TestApp.Click(LikeButton(text));
                TestApp.Tap("stackLayoutPopular");
                Assert.Equal(Feeds().Select(f => f.likes_count).OrderByDescending(n => n), Feeds().Select(f => f.likes_count));
                TestApp.Tap("stackLayoutRecent");
                Assert.Equal(text, Feeds().First().feed_description);

                Relaunch();
                TestApp.Menu("Social Feed");
                Assert.Equal((1, "UNLIKE"), Likes(text));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", null);
            }
        }

        [Fact]
        public void QrScannerListsScansSavesANewOneAndOpensIt()
        {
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
            int scans = Scans().Count;

            TestApp.Click("btnScan");
            ((ZXingScannerPage)TestApp.Page).RaiseScanResult("Stand 12");
            TestApp.Settle();

            Assert.Equal("Stand 12", TestApp.Alert);
            Assert.Empty(HeadlessPlatform.OpenedUris);
            Assert.Equal(scans, Scans().Count);
        }

        [Fact]
        public void VenueShowsDetailsPinAndDirectionsFromTheDevicePosition()
        {
            TestApp.SignIn();
            TestApp.Menu("Venue");
            string details = TestApp.View<Label>("lblVenueDetails").FormattedText.ToString();
            Assert.Contains("Contoso Conference Centre", details);
            Assert.Contains("\nRoom A\n", details);
            Assert.Contains("+44 20 7946 0000", details);
            var map = TestApp.View<Map>("Map");
            var pin = map.Pins.Single();
            Assert.Equal(("Contoso Conference Centre", 51.5033, -0.1196), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
            Assert.Equal(pin.Position, map.VisibleRegion.Center);

            Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            TestApp.Click("btnDirection");
            Assert.Equal("Please enable location service", TestApp.Alert);
            TestApp.Answer("OK");

            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "51.5007,-0.1246");
            try
            {
                TestApp.Click("btnDirection");
                Assert.Equal("http://maps.google.com/?saddr=51.5007,-0.1246&daddr=51.5033,-0.1196", HeadlessPlatform.OpenedUris.Last().ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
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
            Assert.Equal("http://conference.example/floorplans/ground-floor.png", ((UriImageSource)((Image)plans[1]).Source).Uri.ToString());
        }

        [Fact]
        public void CompetitionAnswersAreSavedOnceAndShowAsAnsweredOnReturn()
        {
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("Competition");
            Assert.StartsWith("Q5: When it comes to ‘CURIOSITY’", TestApp.View<Label>("lblQuestion5").Text);
            for (int i = 1; i <= 5; i++)
                TestApp.View<Picker>("pickerDD" + i).SelectedIndex = i;
            TestApp.Click("btnAns5");
            Assert.Equal("Would you like to submit answer", TestApp.Alert);
            TestApp.Answer("Yes");
            int dialogs = HeadlessPlatform.Dialogs.Count;
            TestApp.Click("btnAns5");
            Assert.Equal(dialogs, HeadlessPlatform.Dialogs.Count);

            TestApp.Menu("Venue");
            TestApp.Menu("Competition");
            for (int i = 1; i <= 5; i++)
            {
                var picker = TestApp.View<Picker>("pickerDD" + i);
                Assert.Equal((i.ToString(), false), (picker.Items[picker.SelectedIndex], picker.IsEnabled));
            }
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Answers().OrderBy(a => a.answerSelected).Select(a => a.answerSelected));
        }

        [Fact]
        public void CompetitionSendsNothingUntilAllAreAnsweredAndConfirmed()
        {
            TestApp.SignIn(TestApp.NewAttendee().Email);
            TestApp.Menu("Competition");
            for (int i = 1; i <= 4; i++)
                TestApp.View<Picker>("pickerDD" + i).SelectedIndex = 2;
            TestApp.Click("btnAns5");
            Assert.Equal("Please select all answers.", TestApp.Alert);
            TestApp.Answer("Ok");

            TestApp.View<Picker>("pickerDD5").SelectedIndex = 2;
            TestApp.Click("btnAns5");
            TestApp.Answer("No");

            Assert.True(TestApp.View<Picker>("pickerDD1").IsEnabled);
            Assert.Empty(Answers());
        }

        // The next launch of the signed-in app, once its profile page has loaded.
        static void Relaunch()
        {
            TestApp.Launch();
            TestApp.WaitFor(() => TestApp.Page is BQUserProfile && TestApp.View<Label>("lblFullName").Text != null);
        }

        static List<BQScannedUrl> Scans() => TestApp.Run(App.ParseApiManagerObject.GetPreviousScanListAsync(Common.newUser.ID));

        static List<BQUserCompetitionAns> Answers() => TestApp.Run(App.ParseApiManagerObject.IsAlreadyAnsweredAsyncNew(Common.newUser.ID));

        static List<BQSocialFeed> Feeds() => ((IEnumerable<BQSocialFeed>)TestApp.View<ListView>("lstView").ItemsSource).ToList();

        static (int, string) Likes(string text) => (Feeds().Single(f => f.feed_description == text).likes_count, LikeButton(text).Text);

        static Button LikeButton(string text)
        {
            var cell = (ViewCell)TestApp.View<ListView>("lstView").TemplatedItems.First(c => ((BQSocialFeed)c.BindingContext).feed_description == text);
            return TestApp.Descendants(cell.View).OfType<Button>().Single();
        }
    }
}
