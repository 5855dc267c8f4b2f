/*
 * Searches the people held in App.coreContext and shows the matches in SearchListView, where the
 * user can send their own contact details to one of them. getSearchResult rebuilds searchList and
 * numbers each kept record by its position. shareContactDetails turns the tapped image's ClassId
 * back into that position, so both must use the same numbering. The sender's details come from
 * Common.newUser and are sent through RestApi.
 */
using System;
using System.Linq;
using System.Net.Http;
using MultiEventsApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
    public partial class BQSearchResultPage : BQParentPage
    {
        /// <summary>
        /// Replaced on every search; shareContactDetails indexes into it and OnAppearing reads its
        /// count.
        /// </summary>
        public BQSearchList searchList;
        public BQSearchResultPage(string searchText)
        {
            InitializeComponent();

            TapGestureRecognizer navigateBackTap = new TapGestureRecognizer();
            navigateBackTap.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(navigateBackTap);
            // getSearchResult is not awaited, but it runs synchronously up to its first await. So
            // searchList is already set when the constructor returns and OnAppearing reads it.
            getSearchResult(searchText);
        }

        public async void shareContactDetails(object sender, EventArgs e)
        {
            // Expects the image's first recognizer to be a TapGestureRecognizer whose ClassId
            // holds the row's id as a number. A missing recognizer or a non-numeric ClassId throws
            // here.
            int viewid = Convert.ToInt32((((Image)sender).GestureRecognizers[0] as TapGestureRecognizer).ClassId);
            BQSearch item = searchList.searchList[viewid];
            string to_email = item.emailId;
            string to_email_name = item.fullName;
            //Call API to share profile details
            var action = await DisplayAlert("", "Are you sure you want to share your personal contact details with " + to_email_name, "Yes", "No");
            if(action)
            {
                string from_email_name=Common.newUser.Name;
                string from_email = Common.newUser.Email;
                string jobRole = Common.newUser.userFunction.JobRole;
                string divison = Common.newUser.userFunction.Division;
                string businessArea = Common.newUser.userFunction.BusinessArea;
                string function = Common.newUser.userFunction.function;



                var response = await RestApi.EmailContactDetails(
                                               to_email,
                                               to_email_name,
                                               from_email_name,
                                               from_email,
                                               jobRole,
                                               divison,
                                               function,
                                               businessArea);
                // Only a status named OK, that is HTTP 200, counts as success; other 2xx codes
                // such as 201 Created go to the error alert.
                if(((HttpResponseMessage)response).StatusCode.ToString()=="OK")
                {
                    DisplayAlert("", "Contact details shared successfully.", "OK");

                }
                else
                {
                    DisplayAlert("Error", "Please try again.", "OK");
                }

            }
    

            
        }
        
        public void onSearchClicked(object sender, EventArgs e)
        {
            string searchText = searchNameControl.Text;
            getSearchResult(searchText);
            if (Device.OS == TargetPlatform.WinPhone)
            {
                ((SearchBar)sender).Unfocus();
            }
        }


        public async void getSearchResult(string searchText)
        {
            // A record matches when its name or email starts or ends with the text, ignoring case.
            // For example, "ab" matches "abc" and "cab" but not "cabs", and an empty text matches
            // every record.
            var query = from t in App.coreContext.searchList.searchList
                        where t.fullName.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase) || t.fullName.EndsWith(searchText, StringComparison.CurrentCultureIgnoreCase) ||t.emailId.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase) || t.emailId.EndsWith(searchText, StringComparison.CurrentCultureIgnoreCase)
                        select t;
            searchList = new BQSearchList();
            int id = 0;
            foreach (var s in query)
            {
                // Leaves out the record whose email equals Common.newUser.Email; the comparison is
                // exact and case-sensitive.
                if (Common.newUser.Email.Equals(s.emailId))
                    continue;
                // The query yields the same objects held in App.coreContext, so this rewrites
                // their shared id. Kept records get 0, 1, 2 and so on in result order.
                s.id = id;
                searchList.searchList.Add(s);
                id++;
            }
            // When nothing matches, the list is emptied, so no row of an earlier search stays.
            if (searchList.searchList.Count == 0)
            {
                SearchListView.ItemsSource = searchList.searchList;
                await DisplayAlert(Constants.ALERT_MESSAGE_TITLE, "No result found", "OK");
            }
            else
            {
                SearchListView.ItemsSource = searchList.searchList;
            }

        }
       protected override async void OnAppearing()
        {
            // OnAppearing runs on each appearance, including a return from another page, so on iOS
            // an empty result raises the alert again.
            if (Device.OS == TargetPlatform.iOS)
            {
                if (searchList.searchList.Count == 0)
                {
                    await DisplayAlert(Constants.ALERT_MESSAGE_TITLE, "No result found", "OK");
                }
            }
            base.OnAppearing();
        }
        /// <summary>
        /// Capitalises only the first character, so "abc" gives "Abc"; null or empty input gives an
        /// empty string.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}
