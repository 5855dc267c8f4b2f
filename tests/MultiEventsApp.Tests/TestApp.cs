using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AndroidHost;
using MultiEventsApp.Droid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MultiEventsApp.Tests
{
    // Drives the app as a user does, through MainActivity on the headless platform, against the
    // servers that server/start.sh runs. The sample attendee is in server/seed.json.
    static class TestApp
    {
        public const string Email = "alex.taylor@storechain.example";
        public const string Password = "Password1";

        // A new install: an empty app data folder (settings and the signed-in user live there).
        public static void NewInstall()
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(Path.GetTempPath(), "multievents-tests", Guid.NewGuid().ToString("N")));
        }

        // A launch starts a new process on a phone: the app's static state of the last one is gone.
        public static MainActivity Launch()
        {
            Common.newUser = null;
            Common.menuPage = null;
            return Launcher.Launch();
        }

        // A new install, past the landing page, logged in from the login page: the menu shows the profile.
        public static void LogIn(string email = Email, string password = Password)
        {
            NewInstall();
            Launch();
            Launch();
            Type("txtfldEmailAddress", email);
            Type("txtfldPassword", password);
            Click("btnLogin");
            WaitFor(() => Page is BQUserProfile && View<Label>("lblFullName").Text != null);
        }

        // Logged in, with the in-app alerts that greet a user who has not seen them yet closed.
        public static void SignIn(string email = Email, string password = Password)
        {
            LogIn(email, password);
            int greetings = Run(App.ParseApiManagerObject.GetPushMessages(Constants.Parse_ConferenceID)).Count;
            WaitFor(() => HeadlessPlatform.Dialogs.Count >= greetings);
            while (HeadlessPlatform.Dialogs.Count > 0)
                Answer("Ok");
        }

        // An attendee registered with the app's own call, on a new install of its own (left signed in there).
        public static BQUser NewAttendee()
        {
            NewInstall();
            Launch();
            var user = new BQUser { Name = "Pat", LastName = "Lee", Email = "pat." + Guid.NewGuid().ToString("N") + "@storechain.example", Password = Password, ApplicationID = Constants.Parse_ConferenceID };
            Assert.Equal("Success", Run(App.ParseApiManagerObject.RegisterUserAsync(user)));
            return user;
        }

        // The result of one of the app's calls: its continuations run on the main thread, which the test pumps.
        public static T Run<T>(Task<T> task)
        {
            Assert.True(WaitFor(() => task.IsCompleted));
            return task.Result;
        }

        public static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        public static Page Page => HeadlessPlatform.VisiblePage;

        public static T View<T>(string name) where T : Element => Page.FindByName<T>(name);

        public static void Type(string name, string text) => View<InputView>(name).Text = text;

        public static void Click(string name) => Click(View<Button>(name));

        public static void Click(Button button)
        {
            button.SendClicked();
            Settle();
        }

        public static void Tap(string name) => Tap(View<View>(name));

        public static void Tap(View view)
        {
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            Settle();
        }

        public static void Menu(string title)
        {
            var list = Common.menuPage.FindByName<ListView>("navigationDrawerList");
            list.SelectedItem = ((BQMenu)Common.menuPage).menuList.First(item => item.Title == title);
            Settle();
        }

        public static void Settle() => HeadlessPlatform.RunUntilIdle();

        public static bool WaitFor(Func<bool> condition) => HeadlessPlatform.RunUntil(condition, TimeSpan.FromSeconds(20));

        // The message of the alert showing, or null.
        public static string Alert => (HeadlessPlatform.Dialogs.LastOrDefault() as AlertArguments)?.Message;

        public static void Answer(string button)
        {
            HeadlessPlatform.Answer(button);
            Settle();
        }

        // The shown page's half-hourly reload: a record added while cover's page hides it is not loaded
        // after half an hour; back on the page, the next one is.
        public static void ReloadsEveryHalfHourOnlyWhileShown(Action cover, Func<string> add, Func<string, bool> loaded)
        {
            cover();
            string hidden = add();
            HeadlessPlatform.Advance(TimeSpan.FromMinutes(30));
            Assert.False(loaded(hidden));

            HeadlessPlatform.Back();
            Settle();
            string shown = add();
            HeadlessPlatform.Advance(TimeSpan.FromMinutes(30));
            Assert.True(loaded(shown));
        }

        // The newest message the mail stand-in received for an address, or null.
        public static JObject LastMail(string to)
        {
            string folder = Environment.GetEnvironmentVariable("MAILBOX_DIR") ?? Path.Combine(Root, "server", "mailbox");
            return Directory.GetFiles(folder, "*.json").OrderByDescending(f => f)
                .Select(f => JObject.Parse(File.ReadAllText(f)))
                .FirstOrDefault(mail => (string)mail["message"]["to"][0]["email"] == to);
        }

        public static IEnumerable<JToken> Find(string type, string field, string value) =>
            Rest(HttpMethod.Get, "classes/" + type + "?where=" + Uri.EscapeDataString(new JObject { [field] = value }.ToString()))["results"];

        // Parse's REST API with the master key, for the records a test makes and removes.
        public static JToken Rest(HttpMethod method, string path, object body = null)
        {
            AndroidHost.Launcher.ApplySettings();
            using var http = new HttpClient();
            var request = new HttpRequestMessage(method, Constants.Parse_ServerURL + path);
            request.Headers.Add("X-Parse-Application-Id", Constants.Parse_ApplicationId);
            request.Headers.Add("X-Parse-Master-Key", Constants.Parse_MasterKey);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = http.Send(request);
            response.EnsureSuccessStatusCode();
            return JToken.Parse(response.Content.ReadAsStringAsync().Result);
        }

        static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "MultiEventsApp.sln"))) dir = dir.Parent;
                return dir.FullName;
            }
        }
    }
}
