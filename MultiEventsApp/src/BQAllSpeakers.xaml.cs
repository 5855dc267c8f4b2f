/*
 * Lists every speaker of the configured conference with the start time of their earliest session.
 * The user can sort the list by name or by that time, filter it by name, and open a speaker's
 * details. The constructor starts the async load only when a connection is present; otherwise it
 * shows the error panel. The load fills speakerList, which the sort taps, the search handler and
 * the list view all read. The sort and search controls are hidden while the load runs and are
 * shown again once the list is filled.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
    public partial class BQAllSpeakers : BQParentPage
    {
        /// <summary>
        /// Initialised empty so the handlers below never meet null before getAgendaList replaces
        /// it.
        /// </summary>
        List<BQSpeaker> speakerList = new List<BQSpeaker>();
        List<BQAgenda> agendaList;
        public BQAllSpeakers()
        {
            InitializeComponent();

            // Offline, speakerList stays empty, so the sort taps and the search show no speakers.
            if (CrossConnectivity.Current.IsConnected)
            {
                getAgendaList(Constants.Parse_ConferenceID);
            }
            else
            {
                stackLayoutError.IsVisible = true;
                lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }
            TapGestureRecognizer tapSortAToZ = new TapGestureRecognizer();
            // The active tab gets a 4-high orange bar under it and the other tab a 1-high dark
            // bar. Each tap sets ItemsSource to a new sorted copy, which leaves speakerList itself
            // in fetch order.
            tapSortAToZ.Tapped += (s, e) =>
            {
                aspeakerListView.BeginRefresh();
                stackLayoutSortAToZBottom.HeightRequest = 4;
                stackLayoutSortTimeBottom.HeightRequest = 1;
                stackLayoutSortAToZBottom.BackgroundColor = Color.FromHex("#FF6600");
                stackLayoutSortTimeBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                aspeakerListView.ItemsSource = speakerList.OrderBy(x => x.Name).ToList();
                aspeakerListView.EndRefresh();
               
                
            };
            stackLayoutSortAToZ.GestureRecognizers.Add(tapSortAToZ);
            TapGestureRecognizer tapSortTime = new TapGestureRecognizer();
            tapSortTime.Tapped += (s, e) =>
            {
                aspeakerListView.BeginRefresh();
                stackLayoutSortAToZBottom.HeightRequest = 1;
                stackLayoutSortTimeBottom.HeightRequest = 4;
                stackLayoutSortAToZBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                stackLayoutSortTimeBottom.BackgroundColor = Color.FromHex("#FF6600");
                // Orders by the speaker_time values that getAgendaList stored, compared as they
                // are rather than as parsed times, so entries set to N/A are ordered by that text.
                aspeakerListView.ItemsSource = speakerList.OrderBy(x => x.speaker_time).ToList();
                aspeakerListView.EndRefresh();
            };
            stackLayoutSortTime.GestureRecognizers.Add(tapSortTime);
            
        }
        /// <summary>
        /// Matches the typed text anywhere in Name, ignoring case, so typing "an" keeps both "Anna"
        /// and "Dylan". Clearing the box restores speakerList in fetch order rather than the last
        /// chosen sort, and a filtered result also keeps fetch order.
        /// </summary>
        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            aspeakerListView.BeginRefresh();
            if (String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                aspeakerListView.ItemsSource = speakerList;
            }
            else
            {
                aspeakerListView.ItemsSource = speakerList.Where(p => p.Name.ToLower().Contains(e.NewTextValue.ToLower()));
            }
            aspeakerListView.EndRefresh();
        }
        /// <summary>
        /// Because this is async void, the constructor does not wait for it. It fetches sessions
        /// and speakers, stamps each speaker with a time, then shows the list sorted by name.
        /// </summary>
        public async void getAgendaList(string conferenceId)
        {
            activityIndicaor.IsVisible = true;
            stackLayoutSortTime.IsVisible = false;
            stackLayoutSortAToZ.IsVisible = false;
            searchProfileControl.IsVisible = false;
            agendaList = await App.ParseApiManagerObject.GetAgendaDetailsAsync(conferenceId, true);
            speakerList = await App.ParseApiManagerObject.GetSpeakerListAsync(conferenceId);
            for (int i = 0; i < speakerList.Count; i++)
			{
                // The '&'-separated ids are compared whole, so id "1" does not match a session
                // listing "12". The earliest session by startDate gives the displayed startTime.
                var speakerSessions = agendaList.Where(agenda => agenda.speakersid.Split('&').Contains(speakerList[i].speakerId)).OrderBy(x => x.startDate).ToList();
                if (speakerSessions.Count() > 0)
                {
                    speakerList[i].speaker_time = speakerSessions[0].startTime;
                }
                else
                {
                    speakerList[i].speaker_time = "N/A";
                }
			}
            aspeakerListView.ItemsSource = speakerList.OrderBy(x => x.Name).ToList();
            activityIndicaor.IsVisible = false;
            stackLayoutSortTime.IsVisible = true;
            stackLayoutSortAToZ.IsVisible = true;
            searchProfileControl.IsVisible = true;
        }
        void speakerListViewOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (aspeakerListView.SelectedItem == null)
                return;

            // Clearing the selection afterwards lets the same row be tapped again. The clear
            // raises this handler once more with no item, and the null check above ends that call.
            Navigation.PushAsync(new BQSpeakerDetails((BQSpeaker)aspeakerListView.SelectedItem));
            ((ListView)sender).SelectedItem = null;
        }
        public void MenuClicked(object sender, EventArgs e)
        {
            Common.menuPage.IsPresented = true;
        }

    }
}
