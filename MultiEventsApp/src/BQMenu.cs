/*
 * Builds the app's navigation drawer. The constructor fills a fixed list of BQMenuItem entries,
 * binds it to navigationDrawerList and preselects the Profile entry. When an entry is chosen,
 * OnMenuItemSelected creates a new instance of that entry's page type, installs it as the detail
 * pane inside a NavigationPage and closes the drawer. closeMenu only hides the drawer. menuList is
 * the one piece of state: its order sets both the drawer order and the index used for
 * preselection.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace MultiEventsApp
{
    public partial class BQMenu : MasterDetailPage
    {
        public List<BQMenuItem> menuList { get; set; }

        public BQMenu()
        {
            // InitializeComponent must run first, because it creates navigationDrawerList, which
            // is used below.
            InitializeComponent();
            menuList = new List<BQMenuItem>();

            var agendaItem = new BQMenuItem() { Title = "Agenda", Icon = "itemIcon1.png", TargetType = typeof(BQAgendaListingsPrevious) };
            var socialFeedItem = new BQMenuItem() { Title = "Social Feed", Icon = "itemIcon2.png", TargetType = typeof(BQSocialFeedPage) };
            var qrScannerItem = new BQMenuItem() { Title = "QR Scanner", Icon = "itemIcon2.png", TargetType = typeof(BQQRCodeScannerPage) };
			var profileItem = new BQMenuItem() { Title = "Profile", Icon = "itemIcon1.png", TargetType = typeof(BQUserProfile ) };
			var venueItem = new BQMenuItem() { Title = "Venue", Icon = "itemIcon2.png", TargetType = typeof(BQVenuePage ) };
			var speakersItem = new BQMenuItem() { Title = "Speakers", Icon = "itemIcon2.png", TargetType = typeof(BQAllSpeakers) };
			var aboutItem = new BQMenuItem() { Title = "About", Icon = "itemIcon2.png", TargetType = typeof(BQAboutPage ) };
			var competitionItem = new BQMenuItem() { Title = "Competition", Icon = "itemIcon2.png", TargetType = typeof(BQCompetationPage) };


            menuList.Add(agendaItem);
            menuList.Add(socialFeedItem);
            menuList.Add(qrScannerItem);
			menuList.Add(profileItem);
			menuList.Add(venueItem);
			menuList.Add(speakersItem);
			menuList.Add(aboutItem);
			menuList.Add(competitionItem);

            navigationDrawerList.ItemsSource = menuList;
            if (Common.isUserProfileScreenVisible)
            {
                // Index 3 is the Profile entry, given the order of the Add calls above; reordering
                // those calls changes which page is preselected.
                navigationDrawerList.SelectedItem = menuList[3];
            }
            else {
                navigationDrawerList.SelectedItem = menuList[3];
            }
        }

        public void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (BQMenuItem)e.SelectedItem;
            // TargetType must be a Page with a public parameterless constructor. Each selection
            // creates a fresh page rather than reusing an earlier one.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            Detail = new NavigationPage(page);
            IsPresented = false;
        }

        public void closeMenu(object sender, EventArgs e)
        {
            IsPresented = false;
        }
    }
}
