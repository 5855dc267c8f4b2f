/*
 * End-to-end tests of the in-app alerts and push messages an attendee receives. They use the
 * Attendee and Screen helpers from ProfileTests and drive the app through TestApp and
 * HeadlessPlatform. Each test registers its own attendee, so the alerts and accommodation it sees
 * depend only on the group it is given.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Gcm.Client;
using MultiEventsApp.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Attendee = MultiEventsApp.Tests.ProfileTests.Attendee;
using Screen = MultiEventsApp.Tests.ProfileTests.Screen;

namespace MultiEventsApp.Tests
{
    public class NotificationTests
    {
        // The in-app alerts of server/seed.json: one for everyone, one for group B.
        const string ForAll = "Welcome to the Contoso Business Conference! Registration opens at 08:00 in the Main Hall.";
        const string ForGroupB = "Group B: your workshop is in Room B at 14:00 on the second day.";

        [Fact]
        public void InAppAlertsOfTheAttendeesGroupAreShownOnceAMinuteAndMarkedDelivered()
        {
            // The group "B" accommodation makes the attendee eligible for the group B alert as
            // well as the alert for all.
            var user = Attendee.Register("B");
            TestApp.LogIn(user.Email);
            Assert.True(TestApp.WaitFor(() => TestApp.Alert == ForAll));
            TestApp.Answer("Ok");
            // The second alert only appears after the platform is advanced by one minute, so
            // alerts come one per minute and never together.
            HeadlessPlatform.Advance(TimeSpan.FromMinutes(1));
            Assert.Equal(ForGroupB, TestApp.Alert);
            TestApp.Answer("Ok");
            HeadlessPlatform.Advance(TimeSpan.FromMinutes(1));
            // A further minute with no dialog shows that an answered alert is not shown again.
            Assert.Empty(HeadlessPlatform.Dialogs);

            // A signed-in launch polls again: both are delivered to this attendee.
            TestApp.Launch();
            // The relaunch lands signed in on the profile, and the empty dialog list a minute
            // later shows that both alerts were recorded as delivered to this attendee.
            Assert.IsType<BQUserProfile>(TestApp.Page);
            HeadlessPlatform.Advance(TimeSpan.FromMinutes(1));
            Assert.Empty(HeadlessPlatform.Dialogs);
        }

        [Fact]
        public void PushOnTheAccommodationHomePageShowsItAndReloadsThenLogOut()
        {
            // The attendee is registered without accommodation, so the home page starts with its
            // placeholder text.
            var user = Attendee.Register(null);
            TestApp.NewInstall();
            TestApp.Launch();
            // The first launch after a fresh install opens the landing page and the second opens
            // login (see StartTests), and launching also registers for push with the receiver's
            // sender ids.
            TestApp.Launch();
            Assert.Equal(PushHandlerBroadcastReceiver.SENDER_IDS, GcmClient.SenderIds);

            // Forgot password, log in with the mailed one, set a new one: the accommodation home page.
            TestApp.Tap("btnForgotPassword");
            TestApp.Type("txtfldEmailAddress", user.Email);
            TestApp.Click("btnSendTempPassword");
            var mail = (string)TestApp.LastMail(user.Email)["message"]["text"];
            TestApp.Click("btnLogIn");
            TestApp.Type("txtfldEmailAddress", user.Email);
            // The capture takes the non-blank token before the final period, so "Password is
            // abc123." yields "abc123".
            TestApp.Type("txtfldPassword", Regex.Match(mail, @"Password is (\S+)\.").Groups[1].Value);
            TestApp.Click("btnLogin");
            TestApp.Type("txtNewPassword", "Newpass12");
            TestApp.Type("txtConfirmNewPassword", "Newpass12");
            TestApp.Click("btnUpdatePassword");
            Assert.IsType<BQAccommodationHomePageCR>(TestApp.Page);
            Assert.Equal("Please check back at a later date for detail on your accommodation.", Screen.Shown("lblYourAccommodation"));

            Attendee.GiveAccommodation(user, "B");
            GcmClient.DeliverMessage("Your accommodation is confirmed.");
            // The push makes the open page reload its data. Its label lists the name, address and
            // postcode, each followed by a newline.
            Assert.True(TestApp.WaitFor(() => Screen.Shown("lblYourAccommodation") == "Park Hotel\n5 Park Lane\nEX3 4DD\n"));
            Assert.Equal("Your accommodation is confirmed.", TestApp.Alert);
            TestApp.Answer("OK");

            var home = TestApp.Page;
            TestApp.Tap(Screen.WithText<Label>("Menu"));
            // The Menu label opens BQMenu modally, with the profile as its current page. Going
            // back must return to the same home page instance.
            Assert.IsType<BQMenu>(HeadlessPlatform.ModalStack.Last());
            Assert.IsType<BQUserProfile>(TestApp.Page);
            HeadlessPlatform.Back();
            TestApp.Settle();
            Assert.Same(home, TestApp.Page);

            TestApp.Click(Screen.WithText<Button>("Log out"));
            Assert.IsType<BQLoginPage>(TestApp.Page);
        }

        [Fact]
        public void PushAwayFromTheAccommodationHomePageIsIgnored()
        {
            TestApp.SignIn(Attendee.Register(null).Email);
            GcmClient.DeliverMessage("Nobody is listening.");
            TestApp.Settle();
            // On any page but the accommodation home page, a push neither reloads nor shows a
            // dialog.
            Assert.IsType<BQUserProfile>(TestApp.Page);
            Assert.Empty(HeadlessPlatform.Dialogs);
        }
    }
}
