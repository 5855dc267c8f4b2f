/*
 * Runs the first page of sign-up. The user enters name, staff number, e-mail and password, and
 * Next runs a fixed chain of local checks followed by two server lookups through
 * App.ParseApiManagerObject. Only when every check passes does the page build a fresh BQUser in
 * the shared static Common.newUser and push step two, which reads that object. Errors go to one
 * shared label inside stackLayoutError, so each attempt shows at most one message. The constructor
 * also wires the staff-number length cap and starts a one-time fetch of stores into Common.stores.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
    public partial class BQRegistrationStepOne : ContentPage
    {
        /// <summary>
        /// First sign-up step: checks the fields and checks that the e-mail and staff number are
        /// not yet registered. It then stores the draft user in Common.newUser and opens step two.
        /// </summary>
        public BQRegistrationStepOne()
        {
            // InitializeComponent must run before the handlers below are attached, because it
            // assigns btnNext, txtfldEmployeeNumber and stackLayoutActionBar from the XAML.
            InitializeComponent();
            this.BackgroundColor = Color.FromHex("#ededed");
            // With the navigation bar hidden, the tap on stackLayoutActionBar set up below is the
            // on-screen way back.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetTitleIcon(this, Constants.NAV_IMAGE);

            btnNext.Clicked += OnbtnNextClicked;
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                // The returned task is not awaited; the previous page on the stack is shown again.
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(tapGestureRecognizer);
            txtfldEmployeeNumber.TextChanged += txtfldEmployeeNumber_OnTextChanged;
            syncStores();

			// Sent once per page instance, when it is constructed, and not again each time the
			// page reappears after step two is popped.
			App.PlatformManagerObject.TrackEvent (Constants.CustomEvent_RegistrationStep1Screen);
        }

        /// <summary>
        /// Caps the staff number at 6 characters by dropping the last one. Setting Text raises this
        /// handler again, so a pasted 9-character value is cut down to 6 one character at a time.
        /// </summary>
        public void txtfldEmployeeNumber_OnTextChanged(Object sender, EventArgs e)
        {
            // The cast gives null for any sender that is not an Entry; this handler is attached
            // only to txtfldEmployeeNumber.
            var fld = sender as Entry;
            var value = fld.Text;
            if (value.Length > 6)
            {
                // The last character is dropped, not the one just typed: inserting "9" at the
                // front of "123456" gives "9123456", which becomes "912345".
                value = value.Remove(value.Length - 1);
                fld.Text = value;
            }
        }

        private bool isEmailValid(Entry txtFld)
        {
            string emailAddress = txtFld.Text;
            Match match = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Match(emailAddress);
            if (match.Success)
            {
                return true;
            }
            return false;
        }


        private bool isValidDomain(Entry txtFld)
        {
            string emailAddress = txtFld.Text;
            // Before the at sign only ASCII letters, digits and ._%+- are allowed, and the text
            // must end exactly with one of three fixed domains. Matching is case-sensitive, so an
            // upper-case domain fails. An extra host label in front of an allowed domain also
            // fails, because the at sign must come right before it.
            Match match = new Regex(@"^[a-zA-Z0-9._%+-]+(@storechain\.example|@parentgroup\.example|@vendor\.example)$").Match(emailAddress);
            if (match.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The lookahead needs only 8 characters ahead, so any text of 8 or more characters with an
        /// uppercase A-Z and a digit passes, whatever its length. "Abcdefg1" passes; "Abcdefgh",
        /// "abcdefg1" and "Abcdef1" fail.
        /// </summary>
        private bool isPasswordValid(Entry txtFld)
        {
            // The caller checks for empty text before this runs, since Match throws on null.
            string password = txtFld.Text;
            Match match = new Regex(@"^.*(?=.{8,16})(?=.*[A-Z])(?=.*[0-9]).*$").Match(password);
            if (match.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run in field order and only the first failure is shown. Format is checked before
        /// the confirmation match, and the domain after it. Connectivity is checked last, so the
        /// two server lookups run only when online.
        /// </summary>
        async void OnbtnNextClicked(object sender, EventArgs e)
        {
            // Hiding the panel first means a fully valid form shows no leftover message from an
            // earlier attempt.
            this.stackLayoutError.IsVisible = false;
            // Set to true only in the innermost branch, after every field check and the
            // connectivity check succeed.
            Boolean isValidFlag = false;

            if (!String.IsNullOrEmpty(txtfldFullName.Text))
            {
                if (!String.IsNullOrEmpty(txtfldLastName.Text))
                {
                    if (!String.IsNullOrEmpty(txtfldEmployeeNumber.Text))
                    {
                        if (!String.IsNullOrEmpty(txtfldEmailAddress.Text))
                        {
                            if (isEmailValid(txtfldEmailAddress))
                            {
                                if (!String.IsNullOrEmpty(txtfldConfirmEmailAddress.Text))
                                {
                                    if (txtfldEmailAddress.Text.Equals(txtfldConfirmEmailAddress.Text))
                                    {
                                        // Only the main address is checked against the domains;
                                        // the confirmation has already been shown equal to it.
                                        if (isValidDomain(txtfldEmailAddress))
                                        {
                                            if (!String.IsNullOrEmpty(txtfldPassword.Text))
                                            {
                                                // Checked before the confirmation field, so a weak
                                                // password is reported even when the confirmation is
                                                // empty.
                                                if (isPasswordValid(txtfldPassword))
                                                {
                                                    if (!String.IsNullOrEmpty(txtfldConfirmPassword.Text))
                                                    {
                                                        // Also ordinal, so passwords that differ only in
                                                        // case do not match.
                                                        if (txtfldPassword.Text.Equals(txtfldConfirmPassword.Text))
                                                        {
                                                            // Offline, the form is kept as entered and only the
                                                            // internet message is shown; no lookup runs.
                                                            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                                                            {
                                                                isValidFlag = true;
                                                            }
                                                            else
                                                            {
                                                                this.stackLayoutError.IsVisible = true;
                                                                this.lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            this.stackLayoutError.IsVisible = true;
                                                            this.lblError.Text = Constants.ALERT_MESSAGE_NOT_MATCH_PASSWORD_CONFIRM_PASSWORD;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.stackLayoutError.IsVisible = true;
                                                        this.lblError.Text = Constants.ALERT_MESSAGE_CONFIRM_PASSWORD;
                                                    }
                                                }
                                                else
                                                {
                                                    this.stackLayoutError.IsVisible = true;
                                                    this.lblError.Text = Constants.ALERT_MESSAGE_PASSWORD_VALIDATION;
                                                }
                                            }
                                            else
                                            {
                                                this.stackLayoutError.IsVisible = true;
                                                this.lblError.Text = Constants.ALERT_MESSAGE_PASSWORD;
                                            }
                                        }
                                        else
                                        {
                                            this.stackLayoutError.IsVisible = true;
                                            this.lblError.Text = Constants.ALERT_MESSAGE_ALLOWED_DOMAIN;
                                        }
                                    }
                                    else
                                    {
                                        this.stackLayoutError.IsVisible = true;
                                        this.lblError.Text = Constants.ALERT_MESSAGE_NOT_MATCH_CONFIRM_EMAIL;
                                    }
                                }
                                else
                                {
                                    this.stackLayoutError.IsVisible = true;
                                    this.lblError.Text = Constants.ALERT_MESSAGE_CONFIRM_EMAIL;
                                }
                            }
                            else
                            {
                                this.stackLayoutError.IsVisible = true;
                                this.lblError.Text = Constants.ALERT_MESSAGE_INVALID_EMAIL;
                            }
                        }
                        else
                        {
                            this.stackLayoutError.IsVisible = true;
                            this.lblError.Text = Constants.ALERT_MESSAGE_EMAIL;
                        }
                    }
                    else
                    {
                        this.stackLayoutError.IsVisible = true;
                        this.lblError.Text = Constants.ALERT_MESSAGE_EMPLOYEE_NO;
                    }
                }
                else
                {
                    this.stackLayoutError.IsVisible = true;
                    this.lblError.Text = Constants.ALERT_MESSAGE_USER_LAST_NAME;
                }
            }
            else
            {
                this.stackLayoutError.IsVisible = true;
                this.lblError.Text = Constants.ALERT_MESSAGE_USER_NAME;
            }

            if (isValidFlag)
            {
                // Disabling the content blocks a second tap while the lookups are pending. Every
                // branch below re-enables it.
                this.Content.IsEnabled = false;
                // The spinner stays visible across both awaited lookups and is hidden again in
                // each of the three outcomes below.
                this.activityIndicaor.IsVisible = true;
                
                // E-mail is checked first, so a duplicate e-mail is reported even if the staff
                // number is also taken.
                var isEmailExist = await App.ParseApiManagerObject.IsEmailAlreadyRegisteredAsync(txtfldEmailAddress.Text);
                // A true result stops here with the duplicate-e-mail message, and the staff-number
                // lookup is skipped.
                if (isEmailExist)
                {
                    this.stackLayoutError.IsVisible = true;
                    this.lblError.Text = Constants.ALERT_MESSAGE_EMAIL_EXIST;
                    this.activityIndicaor.IsVisible = false;
                    this.Content.IsEnabled = true;
                }
                else
                {
                    // The staff number is sent as typed, at most 6 characters because of the
                    // TextChanged cap.
                    var isEmpRegistered = await App.ParseApiManagerObject.IsEmployeeRegisteredAsync(txtfldEmployeeNumber.Text);
                    if(isEmpRegistered){
                        this.stackLayoutError.IsVisible = true;
                        this.lblError.Text = Constants.ALERT_MESSAGE_EMPNO_EXIST;
                        this.activityIndicaor.IsVisible = false;
                        this.Content.IsEnabled = true;
                    }
                    else{
                        // The spinner is hidden before navigating, so it is not still showing when
                        // the user comes back from step two.
                        this.activityIndicaor.IsVisible = false;
                        // Replaces any earlier draft. The e-mail doubles as the user name, and
                        // step two reads the user from Common.newUser.
                        Common.newUser = new BQUser();
                        Common.newUser.ApplicationID = Constants.Parse_ConferenceID;
                        Common.newUser.Name = txtfldFullName.Text;
                        Common.newUser.LastName = txtfldLastName.Text;
                        Common.newUser.Email = txtfldEmailAddress.Text;
                        Common.newUser.UserName= txtfldEmailAddress.Text;
                        Common.newUser.Password = txtfldPassword.Text;
                        Common.newUser.EmployeeNumber = txtfldEmployeeNumber.Text;
                        this.Content.IsEnabled = true;
                        // Step two is pushed on top of this page, so going back returns here with
                        // the fields still filled in, ready for another Next.
                        await this.Navigation.PushAsync(new BQRegistrationStepTwo());
                    }
                }
               
            }

        }

        /// <summary>
        /// Does nothing beyond the base call, so returning from step two neither clears the fields
        /// nor reloads stores.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Loads the store list once per app run; later pages reuse Common.stores. It is not
        /// awaited by the constructor, so the list may still be null when step one is shown.
        /// </summary>
        private async void syncStores()
        {
            if (Common.stores == null)
            {
                // Kept in the shared static, so every later page that reads Common.stores sees the
                // same list. If the call returns null, the next step-one page requests it again.
                Common.stores = await App.ParseApiManagerObject.GetAllStoresAsync();
            }
        }

    }
}
