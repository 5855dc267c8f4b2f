/*
 * Drives the app's account screens end to end through the TestApp helpers. Each test starts from a
 * new install and a launch, then types into named entries, clicks or taps named views, and asserts
 * on the current page, the error label, alerts, the Settings values or the last mail sent to an
 * address. Registration step one is walked one failing check at a time, while steps two and three
 * are filled through pickers found by the items they hold. The forgot-password tests read the
 * temporary password out of the mail and use it to reach the new password page. The private
 * helpers at the bottom return the message shown, or null, so that each check fits in one
 * assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MultiEventsApp.Tests
{
    // Registering, logging in and the forgotten password, from the landing and login pages.
    public class AccountTests
    {
        [Fact]
        public void RegisterInThreeStepsSendsWelcomeMailAndOpensTheMenu()
        {
            // A fresh address and employee number on every run, so the server's "already exists"
            // checks never fire for this registration.
            string email = NewEmail(), employeeNumber = NewEmployeeNumber();
            StepOne(email, employeeNumber);
            TestApp.Click("btnNext");
            // Order matters: Choose looks only at pickers shown at that moment, and each call must
            // find exactly one picker holding its item.
            Choose("Retail - Store");
            Choose("Unit Manager");
            Choose("North Division");
            Choose("Northern Region");
            Choose("1002");
            // Single throws unless exactly one shown button reads NEXT, so the test fails if step
            // two shows none or several.
            TestApp.Click(Shown<Button>().Single(b => b.Text == "NEXT"));

            // The terms page is opened and closed first; the remaining step three fields and the
            // checkbox are set only after returning from it.
            TestApp.Tap("stackLayoutTnC");
            Assert.IsType<BQTermAndConditions>(TestApp.Page);
            HeadlessPlatform.Back();
            TestApp.Settle();
            TestApp.View<Picker>("IndustryTypePicker1").SelectedIndex = 8;
            TestApp.Type("txtfldother", "No nuts");
            TestApp.Type("txtfldContactName", "Sam Lee");
            TestApp.Type("txtfldContactNumber", "07700 900123");
            TestApp.Tap("btnCheckBox3");
            TestApp.Click("btnRegister");

            // Registration completes asynchronously, so the test waits for both the success page
            // and a non-null FormattedText before it reads the conference name.
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQRegistrationSuccessful && TestApp.View<Label>("lblConferenceName").FormattedText != null));
            Assert.Contains("Contoso Business Conference", TestApp.View<Label>("lblConferenceName").FormattedText.ToString());
            Assert.Equal("Welcome to Contoso Business Conference", (string)TestApp.LastMail(email)["message"]["subject"]);
            TestApp.Click("btnConferenceOverview");
            Assert.IsType<BQMenu>(Application.Current.MainPage);
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQUserProfile && TestApp.View<Label>("lblOther").Text != null));
            Assert.Equal("Robin Lee", TestApp.View<Label>("lblFullName").Text);
            // Of the four step two choices, only the role, the division and the store (1002) are
            // expected as lines; Northern Region is not among them.
            Assert.Equal("Unit Manager\nNorth Division\n1002", TestApp.View<Label>("lblOther").Text);
            // A server-side check that the employee number typed at step one is now recorded as
            // registered.
            Assert.True(TestApp.Run(App.ParseApiManagerObject.IsEmployeeRegisteredAsync(employeeNumber)));
        }

        [Fact]
        public void RegistrationStepOneReportsTheFirstFailingCheck()
        {
            // With an empty email, StepOne stops on the page with every field blank, so the first
            // check to fail is the first name.
            StepOne("", "");
            Next(Constants.ALERT_MESSAGE_USER_NAME);
            TestApp.Type("txtfldFullName", "Robin");
            Next(Constants.ALERT_MESSAGE_USER_LAST_NAME);
            TestApp.Type("txtfldLastName", "Lee");
            Next(Constants.ALERT_MESSAGE_EMPLOYEE_NO);
            TestApp.Type("txtfldEmployeeNumber", "12345678");
            // The entry keeps only six characters: "12345678" typed reads back as "123456".
            Assert.Equal("123456", TestApp.View<Entry>("txtfldEmployeeNumber").Text);
            Next(Constants.ALERT_MESSAGE_EMAIL);
            TestApp.Type("txtfldEmailAddress", "robin.lee");
            Next(Constants.ALERT_MESSAGE_INVALID_EMAIL);
            TestApp.Type("txtfldEmailAddress", "robin.lee@storechain.example");
            Next(Constants.ALERT_MESSAGE_CONFIRM_EMAIL);
            TestApp.Type("txtfldConfirmEmailAddress", "robin.le@storechain.example");
            Next(Constants.ALERT_MESSAGE_NOT_MATCH_CONFIRM_EMAIL);
            // Both fields get the same address so the match check passes and the domain check is
            // reached; TestApp.Email passes that check but is already registered, which is what
            // triggers the email-exists message later.
            Emails("robin.lee@othershop.example");
            Next(Constants.ALERT_MESSAGE_ALLOWED_DOMAIN);
            Emails(TestApp.Email);
            Next(Constants.ALERT_MESSAGE_PASSWORD);
            TestApp.Type("txtfldPassword", "password1");
            // A password without a capital letter and the five-character "Pass1" get the same
            // validation message; "Password1" passes.
            Next(Constants.ALERT_MESSAGE_PASSWORD_VALIDATION);
            TestApp.Type("txtfldPassword", "Pass1");
            Next(Constants.ALERT_MESSAGE_PASSWORD_VALIDATION);
            TestApp.Type("txtfldPassword", "Password1");
            Next(Constants.ALERT_MESSAGE_CONFIRM_PASSWORD);
            TestApp.Type("txtfldConfirmPassword", "Password2");
            Next(Constants.ALERT_MESSAGE_NOT_MATCH_PASSWORD_CONFIRM_PASSWORD);
            TestApp.Type("txtfldConfirmPassword", "Password1");
            // The server-side checks come only after every local check passes: first the
            // email-exists check, then, once a fresh address is used, the employee number check
            // for E10001.
            Next(Constants.ALERT_MESSAGE_EMAIL_EXIST);
            Emails(NewEmail());
            TestApp.Type("txtfldEmployeeNumber", "E10001");
            Next(Constants.ALERT_MESSAGE_EMPNO_EXIST);
        }

        [Fact]
        public void RegistrationStepsTwoAndThreeRequireTheirFields()
        {
            StepOne(NewEmail(), NewEmployeeNumber());
            TestApp.Click("btnNext");
            // NEXT with nothing chosen shows the mandatory message.
            TestApp.Click(Shown<Button>().Single(b => b.Text == "NEXT"));
            Assert.Equal(Constants.ALERT_MESSAGE_FIELD_MANDATORY, TestApp.View<Label>("lblError").Text);
            Choose("Retail - Store");
            Choose("Unit Manager");
            Choose("North Division");
            Choose("Northern Region");
            // The page still refuses to move on with every level but the store chosen, and stays
            // on step two.
            TestApp.Click(Shown<Button>().Single(b => b.Text == "NEXT"));
            Assert.IsType<BQRegistrationStepTwo>(TestApp.Page);
            Assert.Equal(Constants.ALERT_MESSAGE_FIELD_MANDATORY, TestApp.View<Label>("lblError").Text);
            Choose("1001");
            TestApp.Click(Shown<Button>().Single(b => b.Text == "NEXT"));

            // A contact name alone is refused, and adding the number still keeps step three open,
            // now with the terms message, because the checkbox tapped in the full registration
            // test is left unticked here.
            TestApp.Type("txtfldContactName", "Sam Lee");
            TestApp.Click("btnRegister");
            Assert.Equal(Constants.ALERT_MESSAGE_FIELD_MANDATORY, TestApp.View<Label>("lblError").Text);
            TestApp.Type("txtfldContactNumber", "07700 900123");
            TestApp.Click("btnRegister");
            Assert.IsType<BQRegistrationStepThree>(TestApp.Page);
            Assert.Equal(Constants.ALERT_MESSAGE_TNC_MANDATORY, TestApp.View<Label>("lblError").Text);
        }

        [Fact]
        public void LogInOpensTheProfileAndKeepsTheUserInSettings()
        {
            // Settings ends up with the typed address as Username and the server's user id as
            // UserID.
            TestApp.SignIn();
            Assert.IsType<BQMenu>(Application.Current.MainPage);
            Assert.Equal("Alex Taylor", TestApp.View<Label>("lblFullName").Text);
            Assert.Equal(TestApp.Email, Helpers.Settings.Username);
            Assert.Equal("user000001", Helpers.Settings.UserID);
        }

        [Fact]
        public void LogInShowsAMessageForEachRejectedAttempt()
        {
            TestApp.NewInstall();
            TestApp.Launch();
            TestApp.Launch();
            TestApp.Click("btnLogin");
            Assert.Equal(Constants.ALERT_MESSAGE_FIELD_MANDATORY, TestApp.View<Label>("lblError").Text);
            // A malformed address is refused with the local message. An unknown one gets the
            // incorrect-credentials message and clears the password entry. A known address with a
            // wrong password shows the server's own text, whether it comes as an alert or on the
            // error label.
            Assert.Equal(Constants.ALERT_MESSAGE_INVALID_EMAIL, LogIn("alex.taylor", TestApp.Password));
            Assert.Equal(Constants.ALERT_MESSAGE_INCORRECT_CREDENTIALS, LogIn("nobody." + Guid.NewGuid().ToString("N") + "@storechain.example", TestApp.Password));
            Assert.Equal("", TestApp.View<Entry>("txtfldPassword").Text);
            Assert.Equal("Invalid username/password.", LogIn(TestApp.Email, "Wrong1234"));
            Assert.IsType<BQLoginPage>(TestApp.Page);
            // After every refused attempt the app is still on the login page and UserID is the
            // empty string.
            Assert.Equal("", Helpers.Settings.UserID);
        }

        [Fact]
        public void ForgotPasswordMailsATemporaryPasswordThatLeadsToANewOne()
        {
            var user = TestApp.NewAttendee();
            string email = user.Email;
            TestApp.NewInstall();
            TestApp.Launch();
            TestApp.Click("btnLogin");
            string temporary = RequestTemporaryPassword(email);
            Assert.IsType<BQForgotPasswordPage>(TestApp.Page);
            // The user record, as the app reads it before anyone has logged in, does not hold it.
            var record = TestApp.Run(Parse.ParseUser.Query.WhereEqualTo("username", email).FindAsync()).Single();
            // The mailed temporary password must not equal the temporary_password field as read
            // without a session.
            Assert.NotEqual(temporary, record["temporary_password"]);
            TestApp.Click("btnLogIn");
            // A null result means no alert and no error label, and the signed-in id then matches
            // the attendee's.
            Assert.Null(LogIn(email, temporary));
            Assert.IsType<BQNewPasswordPage>(TestApp.Page);
            Assert.Equal(user.ID, App.ParseApiManagerObject.GetCurrentUserID());

            // The new-password checks run in this order: empty confirmation, then the format (no
            // capital letter), then the mismatch; a valid matching pair returns null.
            Assert.Equal(Constants.ALERT_MESSAGE_FIELD_MANDATORY, NewPassword("Newpass12", ""));
            Assert.Equal(Constants.ALERT_MESSAGE_PASSWORD_VALIDATION, NewPassword("newpass12", "newpass12"));
            Assert.Equal(Constants.ALERT_MESSAGE_NOT_MATCH_PASSWORD_CONFIRM_PASSWORD, NewPassword("Newpass12", "Newpass13"));
            Assert.Null(NewPassword("Newpass12", "Newpass12"));
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAccommodationHomePageCR));
            // Once the change succeeds, the temporary-password flag in Settings is cleared.
            Assert.False(Helpers.Settings.IsTempPassGenerated);

            TestApp.NewInstall();
            TestApp.Launch();
            TestApp.Launch();
            // On a fresh install, both "Password1" and the used temporary password are refused as
            // alerts, each answered with OK before the next attempt; only "Newpass12" opens the
            // profile.
            Assert.Equal("Invalid username/password.", LogIn(email, "Password1"));
            TestApp.Answer("OK");
            Assert.Equal("Invalid username/password.", LogIn(email, temporary));
            TestApp.Answer("OK");
            LogIn(email, "Newpass12");
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQUserProfile));
        }

        // The new password page's call changes the password of the signed-in attendee alone.
        [Fact]
        public void PasswordChangeReachesOnlyTheSignedInAttendee()
        {
            var other = TestApp.NewAttendee();
            TestApp.NewAttendee();
            // ChangePasswordAsync with another attendee's address returns false, and that attendee
            // can still log in with TestApp.Password.
            Assert.False(TestApp.Run(App.ParseApiManagerObject.ChangePasswordAsync(other.Email, "Taken123")));
            Assert.Equal(other.ID, TestApp.Run(App.ParseApiManagerObject.LoginAsync(other.Email, TestApp.Password)));
        }

        [Fact]
        public void ForgotPasswordRequestReportsEmptyBadAndUnregisteredEmail()
        {
            TestApp.NewInstall();
            TestApp.Launch();
            TestApp.Launch();
            TestApp.Tap("btnForgotPassword");
            // The three refusals are checked in turn: empty, malformed, then a well-formed address
            // that is not registered; each one leaves the request page open.
            Assert.Equal(Constants.ALERT_MESSAGE_EMAIL, Request(""));
            Assert.Equal(Constants.ALERT_MESSAGE_INVALID_EMAIL, Request("robin.lee"));
            Assert.Equal(Constants.ALERT_MESSAGE_EMAIL_NOT_REGISTERED, Request(NewEmail()));
            Assert.IsType<BQForgotPasswordRequestPage>(TestApp.Page);
        }

        // A registration started and left before the temporary password is asked for still leads to the new password page.
        [Fact]
        public void TemporaryPasswordAfterAnAbandonedRegistrationStillAsksForANewPassword()
        {
            string email = TestApp.NewAttendee().Email;
            StepOne(NewEmail(), NewEmployeeNumber());
            TestApp.Click("btnNext");
            Assert.IsType<BQRegistrationStepTwo>(TestApp.Page);
            // The two Backs leave step two and then step one, returning to the page that holds
            // btnLogin.
            HeadlessPlatform.Back();
            HeadlessPlatform.Back();
            TestApp.Settle();
            TestApp.Click("btnLogin");
            string temporary = RequestTemporaryPassword(email);
            TestApp.Click("btnLogIn");
            Assert.Null(LogIn(email, temporary));
            Assert.IsType<BQNewPasswordPage>(TestApp.Page);
        }

        /// <summary>
        /// The address is unique on every call, and its domain passes the allowed-domain check, as
        /// the step one test shows when it goes on to the employee number check.
        /// </summary>
        static string NewEmail() => "reg." + Guid.NewGuid().ToString("N") + "@storechain.example";

        /// <summary>
        /// The first six hex digits of a GUID, which fits the six-character limit checked in the
        /// step one test.
        /// </summary>
        static string NewEmployeeNumber() => Guid.NewGuid().ToString("N").Substring(0, 6);

        // A new install on the registration step one page, with the fields filled in.
        static void StepOne(string email, string employeeNumber)
        {
            TestApp.NewInstall();
            TestApp.Launch();
            TestApp.Click("btnRegister");
            // An empty email means the fields are left blank on purpose, for the test that walks
            // the checks from the first one.
            if (email == "") return;
            TestApp.Type("txtfldFullName", "Robin");
            TestApp.Type("txtfldLastName", "Lee");
            TestApp.Type("txtfldEmployeeNumber", employeeNumber);
            Emails(email);
            TestApp.Type("txtfldPassword", "Password1");
            TestApp.Type("txtfldConfirmPassword", "Password1");
        }

        static void Emails(string email)
        {
            TestApp.Type("txtfldEmailAddress", email);
            TestApp.Type("txtfldConfirmEmailAddress", email);
        }

        /// <summary>
        /// Clicks NEXT and asserts that step one is still shown with exactly this message, so each
        /// check is proved to block the step.
        /// </summary>
        static void Next(string message)
        {
            TestApp.Click("btnNext");
            Assert.IsType<BQRegistrationStepOne>(TestApp.Page);
            Assert.Equal(message, TestApp.View<Label>("lblError").Text);
        }

        // The views on screen of a type, in order; the pickers of registration step two have no names.
        static IEnumerable<T> Shown<T>(Element element = null) where T : Element
        {
            element ??= TestApp.Page;
            // An invisible element ends the walk for its whole subtree, so views inside hidden
            // layouts are never returned; the rest are visited depth first in logical-child order.
            if (element is VisualElement { IsVisible: false }) yield break;
            if (element is T view) yield return view;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var shown in Shown<T>(child)) yield return shown;
        }

        static void Choose(string item)
        {
            // Single throws if no shown picker, or more than one, lists the item; SelectedIndex is
            // then set to the item's position in that picker.
            var picker = Shown<Picker>().Single(p => p.Items.Contains(item));
            picker.SelectedIndex = picker.Items.IndexOf(item);
            TestApp.Settle();
        }

        // From the login page: the temporary password sent for an address, read from the mail.
        static string RequestTemporaryPassword(string email)
        {
            TestApp.Tap("btnForgotPassword");
            // A null result means the request showed no error.
            Assert.Null(Request(email));
            // Captures the non-space text between "Temporary Password is " and ". Regards": for
            // example, "...Temporary Password is Ab12cd. Regards" gives "Ab12cd". With no match,
            // the captured value is the empty string.
            return Regex.Match((string)TestApp.LastMail(email)["message"]["text"], @"Temporary Password is (\S+)\. Regards").Groups[1].Value;
        }

        // Each returns the message shown, or null when none is.
        static string Request(string email)
        {
            TestApp.Type("txtfldEmailAddress", email);
            TestApp.Click("btnSendTempPassword");
            return Error();
        }

        static string LogIn(string email, string password)
        {
            TestApp.Type("txtfldEmailAddress", email);
            TestApp.Type("txtfldPassword", password);
            TestApp.Click("btnLogin");
            // An alert, when there is one, is reported ahead of the error label.
            return TestApp.Alert ?? Error();
        }

        static string NewPassword(string password, string confirm)
        {
            TestApp.Type("txtNewPassword", password);
            TestApp.Type("txtConfirmNewPassword", confirm);
            TestApp.Click("btnUpdatePassword");
            return Error();
        }

        static string Error()
        {
            var error = TestApp.View<StackLayout>("stackLayoutError");
            // The label text counts only while stackLayoutError exists and is visible, so text
            // left in a hidden error label is not reported as a message.
            return error != null && error.IsVisible ? TestApp.View<Label>("lblError").Text : null;
        }
    }
}
