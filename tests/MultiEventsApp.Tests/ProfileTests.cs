/*
 * End-to-end tests of the profile page, the accommodation home page, attendee search and the date
 * helpers in Common. They work against shared server data through the app's own save calls and
 * direct REST calls. The nested Screen and Attendee helpers are shared with the other test
 * classes. Any test that changes shared records or process-wide settings (conference details,
 * culture, TZ, the picker folder variable) restores them in a finally block, so later tests see
 * the seeded values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MultiEventsApp.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Base64 text of the picture placed in the picker folder. The server copy is later
        /// compared byte for byte with its decoded form.
        /// </summary>
        const string Portrait = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        [Fact]
        public void ProfileShowsTheAttendeeAndSavesAboutMeQualitiesAndPortrait()
        {
            var user = Attendee.Register("B");
            TestApp.SignIn(user.Email);
            Assert.Equal("Pat Lee", TestApp.View<Label>("lblFullName").Text);
            Assert.Equal(user.Email, TestApp.View<Label>("lblEmailAdddress").Text);
            // The labels come from the conference record and the attendee's accommodation saved by
            // Register. The title and subtitle start with a name line followed by further lines.
            Assert.Contains("DAY(S) TO GO", Screen.Shown("lblTopTitle"));
            Assert.StartsWith("Contoso Business Conference\n", Screen.Shown("lblTitle"));
            Assert.StartsWith("Contoso Conference Centre\n", Screen.Shown("lblSubTitle"));
            Assert.Equal("Park Hotel\n5 Park Lane\nEX3 4DD", Screen.Shown("lblYourAccommodation"));

            // The travel sections work like an accordion: opening one shows its content and hides
            // the other.
            TestApp.Tap("stackLayoutByCoach");
            Assert.True(TestApp.View<StackLayout>("stackLayoutByCoachContent").IsVisible);
            TestApp.Tap("stackLayoutByAir");
            Assert.False(TestApp.View<StackLayout>("stackLayoutByCoachContent").IsVisible);
            Assert.True(TestApp.View<StackLayout>("stackLayoutByAirContent").IsVisible);
            TestApp.Tap("hyperlinkNationalExpress");
            TestApp.Tap("hyperlinkEmail");
            // The platform records opened URIs in tap order: a web page first, then a mail
            // address.
            Assert.Equal(new[] { "https://www.nationalexpress.com/", "mailto:travel.desk@travel.example" },
                HeadlessPlatform.OpenedUris.Select(u => u.ToString()));

            TestApp.Type("txtView", "I run the Exampletown store.");
            TestApp.Click("btnNext");
            // Once saved, About me is locked and Next is disabled.
            Assert.False(TestApp.View<Button>("btnNext").IsEnabled);

            TestApp.Type("txtfql1", "Listening");
            TestApp.Type("txtfql2", "Coaching");
            TestApp.Type("txtfql3", "Planning");
            TestApp.Click("btnSave");
            // Save asks for confirmation first. Answering YES saves the qualities and disables
            // both the button and the StackLayout_1 container holding the fields.
            TestApp.Answer("YES");
            Assert.False(TestApp.View<Button>("btnSave").IsEnabled);
            Assert.False(TestApp.View<StackLayout>("StackLayout_1").IsEnabled);

            var photos = Directory.CreateTempSubdirectory("photos").FullName;
            var picture = Convert.FromBase64String(Portrait);
            File.WriteAllBytes(Path.Combine(photos, "portrait.png"), picture);
            // The photo picker reads pictures from the folder named by PHOTO_PICKER_DIR. The
            // variable is cleared in finally so no other test inherits the folder.
            Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", photos);
            try
            {
                TestApp.Tap("imgProfilePic");
                TestApp.Answer("Choose from Album");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", null);
            }

            // The next launch shows what the server kept.
            TestApp.Launch();
            // After relaunch the portrait comes from the server as a UriImageSource. WaitFor polls
            // until the page has loaded it.
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQUserProfile && TestApp.View<Image>("imgProfilePic").Source is UriImageSource));
            Assert.Equal("I run the Exampletown store.", TestApp.View<Editor>("txtView").Text);
            Assert.Equal("Planning", TestApp.View<Editor>("txtfql3").Text);
            Assert.False(TestApp.View<Button>("btnSave").IsEnabled);
            var url = ((UriImageSource)TestApp.View<Image>("imgProfilePic").Source).Uri;
            using (var http = new HttpClient())
                Assert.Equal(picture, TestApp.Run(http.GetByteArrayAsync(url)));
        }

        [Fact]
        public void AboutMeKeepsTo500CharactersAndCanBeEditedAgainAndQualitiesWaitForYes()
        {
            var user = Attendee.Register(null);
            TestApp.SignIn(user.Email);
            TestApp.Type("txtView", new string('a', 510));
            // Typing 510 characters leaves 500, so the editor caps its text at that length.
            Assert.Equal(500, TestApp.View<Editor>("txtView").Text.Length);
            TestApp.Click("btnNext");
            Assert.False(TestApp.View<Button>("btnNext").IsEnabled);
            TestApp.Click(Screen.WithText<Button>("Edit about me"));
            // The "Edit about me" button unlocks the text again by re-enabling Next.
            Assert.True(TestApp.View<Button>("btnNext").IsEnabled);

            TestApp.Type("txtfql1", "Listening");
            TestApp.Click("btnSave");
            TestApp.Answer("NO");
            Assert.True(TestApp.View<Button>("btnSave").IsEnabled);
            // Answering NO saves nothing and keeps the qualities editable: Save stays enabled and
            // the field still takes input.
            Assert.False(TestApp.View<Editor>("txtfql1").InputTransparent);
        }

        [Fact]
        public void PortraitNeedsACameraOrAPickedPictureAndCanBeRemoved()
        {
            var user = Attendee.Register(null);
            TestApp.SignIn(user.Email);
            TestApp.Tap("imgProfilePic");
            TestApp.Answer("Take Photo");
            // The headless platform has no camera, so Take Photo ends in this alert.
            Assert.Equal(":( No camera available.", TestApp.Alert);
            TestApp.Answer("OK");

            var photos = Directory.CreateTempSubdirectory("photos").FullName;
            Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", photos);
            try
            {
                TestApp.Tap("imgProfilePic");
                TestApp.Answer("Choose from Album");
                // An empty picker folder leaves the default FileImageSource. A folder holding a
                // picture gives a StreamImageSource.
                Assert.IsType<FileImageSource>(TestApp.View<Image>("imgProfilePic").Source);

                File.WriteAllBytes(Path.Combine(photos, "portrait.png"), Convert.FromBase64String(Portrait));
                TestApp.Tap("imgProfilePic");
                TestApp.Answer("Choose from Album");
                Assert.IsType<StreamImageSource>(TestApp.View<Image>("imgProfilePic").Source);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTO_PICKER_DIR", null);
            }
            TestApp.Tap("imgProfilePic");
            TestApp.Answer("Remove");

            TestApp.Launch();
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQUserProfile && TestApp.View<Label>("lblFullName").Text != null));
            // Settle lets the portrait load finish after the name appears. After Remove, the
            // portrait falls back to the FileImageSource default.
            TestApp.Settle();
            Assert.IsType<FileImageSource>(TestApp.View<Image>("imgProfilePic").Source);
        }

        // A stored profile without leadership qualities still shows what it holds.
        [Fact]
        public void ProfileWithoutLeadershipQualitiesShowsItsAboutMe()
        {
            var user = TestApp.NewAttendee();
            // The record is posted directly over REST without any leadership quality fields, which
            // the app's own save calls cannot produce.
            TestApp.Rest(HttpMethod.Post, "classes/user_informations", new
            {
                user_id = user.ID, dietry_requirements = "None", emergency_contact_name = "Sam Lee", emergency_contact_number = "07700 900123",
                employee_number = "E" + user.ID, about_me = "I run the Leeds store.", isnew = false, isrecently_promoted = false,
            });
            TestApp.SignIn(user.Email);
            Assert.Equal("I run the Leeds store.", TestApp.View<Editor>("txtView").Text);
            // With no stored qualities, Save stays enabled.
            Assert.True(TestApp.View<Button>("btnSave").IsEnabled);
        }

        // The accommodation home page, as the new password page opens it.
        [Fact]
        public void HomePageReadsTheConferenceDatesInTheDevicesCultureAndOpensWithoutThem()
        {
            // The conference record is shared by every test. The finally block puts back the name
            // and dates that other tests rely on, such as the countdown and title checks.
            string conference = "classes/ConferenceDetails/" + Constants.Parse_ConferenceID;
            var culture = CultureInfo.CurrentCulture;
            TestApp.SignIn(Attendee.Register(null).Email);
            try
            {
                // The dates are read in the device's culture. With en-GB set, the page is expected
                // to show day-first ordinal dates like those asserted below.
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                TestApp.Rest(HttpMethod.Put, conference, new { startdate = Date("2027-06-01T08:00:00.000Z"), enddate = Date("2027-06-02T17:00:00.000Z") });
                Home();
                Assert.EndsWith("\n2nd June 2027 - 3rd June 2027", Screen.Shown("lblTitle"));

                // A Delete operation on eventname removes the field from the record. The page must
                // still open and show its content.
                TestApp.Rest(HttpMethod.Put, conference, new { eventname = new { __op = "Delete" } });
                Home();
                Assert.True(TestApp.View<StackLayout>("parentView").IsVisible);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                TestApp.Rest(HttpMethod.Put, conference, new { eventname = "Contoso Business Conference", startdate = Date("2027-06-14T08:00:00.000Z"), enddate = Date("2027-06-15T17:00:00.000Z") });
            }
        }

        // Day-first text, and summer time taken from the date converted, not from today.
        [Fact]
        public void DatesAreReadDayFirstAndShiftedByTheSummerTimeOfTheirDay()
        {
            // Day-first parsing reads "03/04/2020" as 3 April, not 4 March.
            Assert.Equal(new DateTime(2020, 4, 3), Common.getDateFromString("03/04/2020"));
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/London");
            // On Unix, .NET takes the local zone from TZ. Clearing the cache makes
            // TimeZoneInfo.Local read the new value, and the same is done again after restoring
            // it.
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Equal(new DateTime(2027, 6, 14, 10, 0, 0), Common.ConvertTime(new DateTime(2027, 6, 14, 9, 0, 0, DateTimeKind.Utc)));
                // 09:00 UTC becomes 10:00 in June (summer time, +1) but stays 09:00 in January.
                // The offset comes from the converted date's own day.
                Assert.Equal(new DateTime(2027, 1, 14, 9, 0, 0), Common.ConvertTime(new DateTime(2027, 1, 14, 9, 0, 0, DateTimeKind.Utc)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// Builds the typed Date value that the REST body uses for date fields.
        /// </summary>
        static object Date(string iso) => new { __type = "Date", iso };

        static void Home()
        {
            // Opening a fresh home page in a new NavigationPage runs its data load again. The wait
            // ends when the loading indicator is hidden.
            Application.Current.MainPage = new NavigationPage(new BQAccommodationHomePageCR());
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAccommodationHomePageCR && !TestApp.View<StackLayout>("indicatorView").IsVisible));
        }

        [Fact]
        public void SearchFromTheProfileFindsAnAttendeeAndSharesContactDetailsByMail()
        {
            // The other attendee is registered first, so the searcher's own sign-in leaves it as a
            // separate, findable account.
            var other = Attendee.Register(null);
            var user = Attendee.Register(null);
            TestApp.SignIn(user.Email);
            Search("searchProfileControl", other.Email);
            Assert.IsType<BQSearchResultPage>(TestApp.Page);
            var row = Assert.Single(Rows());
            Assert.Equal("Pat Lee", row.fullName);

            // Each result row has a share icon. Sharing asks for confirmation naming the other
            // attendee, then mails them the searcher's details from Register: job title, division
            // and area.
            TestApp.Tap(ShareImage(0));
            Assert.Equal("Are you sure you want to share your personal contact details with Pat Lee", TestApp.Alert);
            TestApp.Answer("Yes");
            Assert.Equal("Contact details shared successfully.", TestApp.Alert);
            var mail = (string)TestApp.LastMail(other.Email)["message"]["text"];
            Assert.Contains("Name: Pat Lee, Email: " + user.Email + ", Job Title: Unit Manager, Division: North Division, Area: Retail - Store", mail);
        }

        [Fact]
        public void SearchMatchesStartOrEndOfNameOrEmailAndLeavesOutTheSignedInUser()
        {
            const string Sam = "sam.jordan@storechain.example";
            var user = Attendee.Register(null);
            TestApp.SignIn(user.Email);
            Search("searchProfileControl", "JORDAN");
            // The upper-case surname matches the end of the name ignoring case. The later searches
            // match the start and the end of the address in Sam.
            Assert.Contains(Rows(), r => r.emailId == Sam);
            Search("searchNameControl", "sam.jor");
            Assert.Contains(Rows(), r => r.emailId == Sam);
            Search("searchNameControl", "@storechain.example");
            Assert.Contains(Rows(), r => r.emailId == Sam);
            Assert.DoesNotContain(Rows(), r => r.emailId == user.Email);

            Search("searchNameControl", user.Email);
            // Searching for one's own address finds nothing, because the signed-in user is always
            // left out of results. The list then shows an empty source.
            Assert.Equal("No result found", TestApp.Alert);
            Assert.Empty(Rows());
            TestApp.Answer("OK");
            // Text from the middle of the name, matching neither its start nor its end, finds
            // nothing.
            Search("searchNameControl", "am Jorda");
            Assert.Equal("No result found", TestApp.Alert);
        }

        static void Search(string bar, string text)
        {
            TestApp.Type(bar, text);
            // Typing alone does not search. The search button press starts it, and Settle waits
            // for the results.
            TestApp.View<SearchBar>(bar).OnSearchButtonPressed();
            TestApp.Settle();
        }

        static BQSearch[] Rows() => ((IEnumerable<BQSearch>)TestApp.View<ListView>("SearchListView").ItemsSource).ToArray();

        static Image ShareImage(int row)
        {
            // Rows are reached through the ListView's templated cells. Each cell's view is
            // searched by name for its share image.
            var cells = (ITemplatedItemsList<Cell>)TestApp.View<ListView>("SearchListView").TemplatedItems;
            return ((ViewCell)cells[row]).View.FindByName<Image>("imgShare");
        }

        // What a user reads on the page: a label's text, formatted or not, and the unnamed views by their text.
        internal static class Screen
        {
            public static string Shown(string label)
            {
                var view = TestApp.View<Label>(label);
                // Labels built from spans have no Text, so their formatted text is read instead.
                return view.Text ?? view.FormattedText?.ToString();
            }

            public static T WithText<T>(string text) where T : View =>
                TestApp.Descendants(TestApp.Page).OfType<T>().Single(v => (v as Label)?.Text == text || (v as Button)?.Text == text);
        }

        // A freshly registered attendee, made through the app's own registration calls; the device it
        // registered on stays signed in.
        internal static class Attendee
        {
            public static BQUser Register(string group)
            {
                var user = TestApp.NewAttendee();
                // The saved job details are what a shared contact mail later reports.
                TestApp.Run(App.ParseApiManagerObject.SaveUserFunctionAsync(new BQUserFunction { UserID = user.ID, BusinessArea = "Retail - Store", JobRole = "Unit Manager", Division = "North Division", StoreNumber = "1002" }));
                TestApp.Run(App.ParseApiManagerObject.SaveUserInformationAsync(new BQUserInformation { UserID = user.ID, EmployeeNumber = "E" + user.ID, TermsAndConditions = true }));
                // Passing null skips accommodation, leaving pages that show it at their
                // placeholder.
                if (group != null) GiveAccommodation(user, group);
                return user;
            }

            public static void GiveAccommodation(BQUser user, string group)
            {
                // Every attendee gets the same hotel. Only the group varies, and it decides which
                // group alerts they receive.
                TestApp.Run(App.ParseApiManagerObject.SaveUserAccomodationAsync(new BQUserAccomodation { UserID = user.ID, Name = "Park Hotel", AddressLine1 = "5 Park Lane", PostCode = "EX3 4DD", group = group }));
            }
        }
    }
}
