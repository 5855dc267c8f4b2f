/*
 * Loads a conference's agenda and speaker list, writes each session's matched speaker names onto
 * it, and shows the sessions grouped by the day part of their start value. After a successful load
 * it builds the day and room options for the filter action sheet, which opens when the filter area
 * is tapped. Search text narrows the same list by title or speaker names. agendaList stays null
 * until the load finishes, so search and filter both check it first.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.MobileServices;
using System.Linq;
using Xamarin.Forms;

namespace MultiEventsApp
{


    public partial class BQAgendaListings : BQParentPage
    {
        /// <summary>
        /// Both lists stay null until loading succeeds. filterList holds the day entries followed
        /// by the room entries, in that order, and these are the action-sheet options.
        /// </summary>
        List<string> filterRoomList;
        List<string> filterDayList;
        List<string> filterList = new List<string>();
        List<BQAgenda> agendaList;
        List<BQSpeaker> speakerList;

        public BQAgendaListings()
        {

            InitializeComponent();
            // Not awaited: the page appears before data loads, and if loading throws the list stays
            // empty and the error shows.
            getAgendaList(Constants.Parse_ConferenceID);
           
            TapGestureRecognizer filterAgenda = new TapGestureRecognizer();
            filterAgenda.Tapped += (s, e) => { filterAgendaList(); };

            stackLayoutFilter.GestureRecognizers.Add(filterAgenda);

        }

        void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing before the agenda has loaded changes nothing.
            if (agendaList == null)
                return;
            agendaListView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {

                // Grouping keys on the text before the first space, so a start value of "Mon
                // 09:00" falls under "Mon".
                agendaListView.ItemsSource = agendaList.OrderBy(p => p.startDate).GroupBy(p => p.startDate.Split(' ')[0]).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
                ;

            }
                
            else
            {
                // Both sides are lower-cased, so the match ignores case. A hit in either the title
                // or the speaker names keeps the session.
                agendaListView.ItemsSource = agendaList.Where(p => p.title.ToLower().Contains(e.NewTextValue.ToLower())
                || p.speaker_names.ToLower().Contains(e.NewTextValue.ToLower())).OrderBy(p => p.startDate).GroupBy(p => p.startDate.Split(' ')[0]).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
              ;
            }

            agendaListView.EndRefresh();
        }
        
        public async void getAgendaList(string conferenceId)
        {
            try
            {

                agendaList = await App.ParseApiManagerObject.GetAgendaDetailsAsync(conferenceId, false); ;


                speakerList = await App.ParseApiManagerObject.GetSpeakerListAsync(conferenceId);


                for (int i = 0; i < agendaList.Count; i++)
                {
                    // speakersid is split on '&' and empty pieces are skipped, so "a&&b&" looks up
                    // only a and b. Every speaker with a matching ID is added.
                    string[] speakerIDArray = agendaList[i].speakersid.Split('&');

                    string speakers = "";
                    for (int j = 0; j < speakerIDArray.Length; j++)
                    {
                        if (speakerIDArray[j] != "")
                        {
                            var matchingSpeakers = speakerList.Where(x => x.speakerId==speakerIDArray[j]).ToList();
                            for(int k = 0; k<matchingSpeakers.Count;k++)
                            {
                                speakers = speakers + matchingSpeakers[k].Name + ", ";
                                agendaList[i].speakerList.Add(matchingSpeakers[k]);
                            }
                            
                        }
                    }
                    
                    if(speakers!="")
                    {
                        // Drops the trailing ", " left by the loop, so "Ann, Bo, " becomes "Ann,
                        // Bo". With no match, the existing speaker_names is left alone.
                        agendaList[i].speaker_names = speakers.Substring(0,speakers.Length-2);
                    }
                    
                 
                }


                    agendaListView.ItemsSource = agendaList.OrderBy(p => p.startDate).GroupBy(p => p.startDate.Split(' ')[0]).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();

                    // Runs only after a successful load, so the filter lists exist only when
                    // agendaList does.
                    getFiltersList();
                            
                  
                
            }
            catch(Exception e)
            {
                // A failure in either fetch or in the join shows the error panel with the
                // exception message.
                stackLayoutError.IsVisible = true;
                lblError.Text = e.Message;
            }
          
        }


        async void OnCellClicked(object sender, EventArgs e)
        {
            // The button's ClassId carries the session id that is passed to the feedback page.
            var agendaId = ((Button)sender).ClassId;
            await Navigation.PushAsync(new BQAgendaFeedback(agendaId, "agendaListing"));
        }



        private void getFiltersList()
        {
            filterRoomList = agendaList.Select(e => e.room_name).Distinct().ToList();
            // Start values are cut to their day before Distinct, so each day appears once in the
            // filter list.
            filterDayList = agendaList.Select(e => e.startDate.Split(' ')[0]).Distinct().ToList();
            foreach (var day in filterDayList)
            {
                // Days are already cut at the first space, so this Split returns each one
                // unchanged.
                filterList.Add(day.Split(' ')[0]);
            }

            foreach (var room in filterRoomList)
            {
                filterList.Add(room);
            }
        }

        async void filterAgendaList()
        {

            var action = await DisplayActionSheet("FILTER AGENDA BY: ", "Cancel", null, filterList.ToArray());

            if (action == null || filterRoomList == null || filterDayList == null)
                return;
            
            // Rooms are tried before days. If some room name contains the choice, the list is
            // filtered by room, ignoring case. Otherwise a matching day filters by a
            // case-sensitive search of startDate. A choice that matches neither leaves the list as
            // it is.
            var filteredRoom = filterRoomList.FirstOrDefault(stringToCheck => stringToCheck.Contains(action));
            var filteredDay = filterDayList.FirstOrDefault(stringToCheck => stringToCheck.Contains(action));

            if (filteredRoom != null)
            {
                agendaListView.ItemsSource = agendaList.Where(p => p.room_name.ToLower().Contains(action.ToLower())).OrderBy(p => p.startDate).GroupBy(p => p.startDate.Split(' ')[0]).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
            }
            else if (filteredDay!=null)
            {
                agendaListView.ItemsSource = agendaList.Where(p => p.startDate.Contains(action)).OrderBy(p => p.startDate).GroupBy(p => p.startDate.Split(' ')[0]).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
            }

        }
        void speakerListViewOnItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {

            // The selected row is pushed as a details page, and the navigation is not awaited.
            var selectedAgenda = (BQAgenda)e.SelectedItem;

            Navigation.PushAsync(new BQAgendaDetails(selectedAgenda));
        }

        public void MenuClicked(Object sender, EventArgs e)
        {
            Common.menuPage.IsPresented = true;

        }
    }
}
