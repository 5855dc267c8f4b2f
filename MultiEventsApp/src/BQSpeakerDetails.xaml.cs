/*
 * Shows one speaker's name and the sessions that speaker takes part in, grouped under day
 * headings. The constructor sets the name from the passed speaker at once and, when connected,
 * starts the async load; offline it shows the error panel instead. The load attaches speaker
 * objects and a joined name string to each session, then filters those sessions by the page's
 * speaker. That filter therefore depends on the attaching pass having run first.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
    public partial class BQSpeakerDetails : BQParentPage
    {
        List<BQAgenda> agendaList;
        List<BQSpeaker> speakerList;
        BQSpeaker speaker;
        public BQSpeakerDetails(BQSpeaker selectedpeaker)
        {
            InitializeComponent();
            speaker = selectedpeaker;
            lblSpeakerName.Text = speaker.Name;
            if (CrossConnectivity.Current.IsConnected)
            {
                getAgendaList(Constants.Parse_ConferenceID);
            }
            else
            {
                stackLayoutError.IsVisible = true;
                lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
            }
            TapGestureRecognizer tapBack = new TapGestureRecognizer();
            tapBack.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(tapBack);

        }
        public async void getAgendaList(string conferenceId)
        {
            activityIndicaor.IsVisible = true;
            agendaList = await App.ParseApiManagerObject.GetAgendaDetailsAsync(conferenceId, false);
            speakerList = await App.ParseApiManagerObject.GetSpeakerListAsync(conferenceId);

            // For each session, the '&'-separated ids are looked up in speakerList, and empty
            // pieces such as those left by a trailing '&' are skipped. Ids "3&7" naming Ann and
            // Bob build "Ann, Bob, ", which is cut by two characters to "Ann, Bob". A repeated id
            // adds its speaker twice, and a session with no match keeps its speaker_names
            // unchanged.
            for (int j = 0; j < agendaList.Count; j++)
            {
                var speakerIds = agendaList[j].speakersid.Split('&');

                var speakerNames = "";

                for (int k = 0; k < speakerIds.Length; k++)
                {
                    if (!string.Equals(speakerIds[k], ""))
                    {

                        var matchingSpeakers = speakerList.Where(x => x.speakerId == speakerIds[k]).ToList();
                        for (int l = 0; l < matchingSpeakers.Count; l++)
                        {
                            speakerNames = speakerNames + matchingSpeakers[l].Name + ", ";
                            agendaList[j].speakerList.Add(matchingSpeakers[l]);
                        }
                    }
                }

                if (!string.Equals(speakerNames, ""))
                {
                    agendaList[j].speaker_names = speakerNames.Substring(0, speakerNames.Length - 2);
                }


            }

            this.BindingContext = speaker;
            // Sessions are picked by this speaker's id in their speaker list, sorted by date, then
            // grouped by the formatted day. Because the grouping follows the sort, the groups come
            // out in date order.
            speakerAgendaListView.ItemsSource = agendaList.Where(p => p.speakerList.speakerList.Any(s => s.speakerId == speaker.speakerId)).OrderBy(p => p.date).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();

            activityIndicaor.IsVisible = false;
        }
        /// <summary>
        /// Invariant culture keeps English day and month names on every device, so a Monday 5 March
        /// reads "Monday-05 March". Sessions on the same calendar day share one group.
        /// </summary>
        string changeDateFormat(DateTime date)
        { 
            return date.ToString("dddd-dd MMMM",CultureInfo.InvariantCulture);

        }
        void speakerListViewOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (speakerAgendaListView.SelectedItem == null)
                return;

            // Reads the item from the event arguments. The later clear re-raises this handler with
            // no item, and the check above ends that call.
            BQAgenda agenda = (BQAgenda)e.SelectedItem;
            Navigation.PushAsync(new BQAgendaDetails(agenda));
            ((ListView)sender).SelectedItem = null;
        }
    }
}
