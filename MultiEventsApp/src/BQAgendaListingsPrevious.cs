/*
 * Shows a conference's agenda as a list grouped by formatted day, and reloads it every time the
 * page appears. getAgendaList fetches the agenda, speakers and feedback. It attaches speaker names
 * and a feedback flag to each agenda item, binds the grouped list, and then builds the day and
 * room filter lists. Searching, filtering and clearing a filter all rebuild the same
 * date-then-start-time ordering from agendaList, so they rely on a finished load.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQAgendaListingsPrevious : BQParentPage
	{

		public BQAgendaListingsPrevious()
		{
			InitializeComponent();

			// Tapping the filter area opens the dialog only once at least one agenda item has
			// loaded, because the filter lists are built from that data.
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s,e) => {
				if(agendaList?.Count > 0)
				actionFilterDialog();
			};
			stackLayoutFilter.GestureRecognizers.Add(tapGestureRecognizer);

		}

		void SearchTextChanged (object sender, TextChangedEventArgs e)
		{
			// Typing before the agenda has loaded changes nothing.
			if (agendaList == null)
				return;
			agendaListView.BeginRefresh();
			// Blank text restores the full list. Otherwise an item is kept when its title or
			// speaker names contain the text, ignoring case.
			if (string.IsNullOrWhiteSpace(e.NewTextValue))
				agendaListView.ItemsSource = agendaList.OrderBy(p => p.date).ThenBy(p => p.startTime).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
			else
				agendaListView.ItemsSource = (from p in agendaList where (p.title.ToLower().Contains(e.NewTextValue.ToLower())|| p.speaker_names.ToLower().Contains(e.NewTextValue.ToLower())) orderby p.date, p.startTime select p)
					.GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
			agendaListView.EndRefresh();
		}

		 /// <summary>
		 /// Agenda, speakers and feedback are fetched one after another. Any exception ends the
		 /// load early and is shown in an alert, and the spinner is hidden either way.
		 /// </summary>
		 async public void getAgendaList (String conferenceId)
		{
			activityIndicaor.IsVisible = true;
			try{
					agendaList = await App.ParseApiManagerObject.GetAgendaDetailsAsync(conferenceId, false); 
					speakerList = await App.ParseApiManagerObject.GetSpeakerListAsync(conferenceId);
					feedbackList = await App.ParseApiManagerObject.GetAgendaFeedbackListAsync(conferenceId);
		// Assigning Speaker List for Agenda starts	
					for (int i = 0; i < agendaList.Count; i++)
					{
						// speakersid holds ids joined by '&', and empty pieces are skipped, so
						// "a&b" looks up two ids. Each matching speaker is added to the item's
						// speakerList and to a name string that ends in ", ".
						string[] speakerIDArray = agendaList[i].speakersid.Split('&');
						string speakerNames="";
						for (int j = 0; j <speakerIDArray.Length; j++)
						{

							if(speakerIDArray[j] != ""){
								var speakers_list = speakerList.Where(x => x.speakerId == speakerIDArray[j]).ToList();
								for(int m=0 ; m<speakers_list.Count ; m++){
									speakerNames = speakerNames + speakers_list[m].Name+", ";
									agendaList[i].speakerList.Add(speakers_list[m]);
								}
							}
						}

		//CHECK WHETHER FEEDBACK IS SUBMITTED FOR AGENDA
						for (int j = 0; j <feedbackList.Count; j++)
						{
							Debug.WriteLine(j + " -- " + feedbackList[j].UserId);
							// A feedback record from the current user for this agenda sets the
							// item's feedbackFlag to "false".
							if(Common.newUser.ID.Equals(feedbackList[j].UserId) && agendaList[i].agendaId == feedbackList[j].AgendaId){
								agendaList[i].feedbackFlag="false";
							}
						}
						// Drops the trailing ", ", so "A, B, " becomes "A, B". An item with no
						// matched speakers keeps its existing speaker_names.
						if(!speakerNames.Equals("")){
							agendaList[i].speaker_names = speakerNames.Substring(0, speakerNames.Length-2);
						}
						agendaList[i].shortDate = changeDateFormat(agendaList[i].date);
					}
		// Assigning Speaker List for Agenda ends
					agendaListView.ItemsSource = agendaList.OrderBy(p => p.date).ThenBy(p => p.startTime).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
					// Runs only after agendaList is filled, because the filter lists are read from
					// it.
					getFiltersList();
				}catch(Exception e){
					await DisplayAlert(Constants.ALERT_MESSAGE_TITLE, e.Message, "OK");
			}
			activityIndicaor.IsVisible = false;
		}
		 async void OnCellClicked(object sender, EventArgs e)
		{
			// The button's ClassId carries the agenda id that is handed to the feedback page.
			String agendaId = ((Button)sender).ClassId;
			await Navigation.PushAsync(new BQAgendaFeedback(agendaId, "agendaListing"));
		}
		List<BQAgenda> agendaList;
		List<BQSpeaker> speakerList;
		List<BQFeedbackAgenda> feedbackList;
		/// Array list of filters
		List<string> filterList = new List<string>();
		List<string> filterRoomList; List<string> filterDayList;

		/// <summary>
		/// Rooms and days are de-duplicated, and filterList is cleared before it is refilled, so
		/// repeated loads don't stack duplicate day labels.
		/// </summary>
		void getFiltersList (){
			
			filterRoomList = agendaList.Select(e => e.room_name).Distinct().ToList();
			filterDayList = agendaList.Select(e => changeDateFormat(e.date)).Distinct().ToList();
			filterList.Clear();
			foreach (var name in filterDayList)
			{
				filterList.Add (name);
			}
		}
		bool isFilterApplyed = false;
		async void actionFilterDialog(){
			String fitlerValue = "";
			// The destructive "Clear Filter" button is offered only while a filter is applied.
			// Otherwise an empty string takes its place.
			if (isFilterApplyed == true) {
				fitlerValue =	await DisplayActionSheet ("FILTER AGENDA BY: ", "Cancel", "Clear Filter", "Days", "Locations");	
			} else {
				fitlerValue =	await DisplayActionSheet ("FILTER AGENDA BY: ", "Cancel", "", "Days", "Locations");	
			}


			if (fitlerValue != null) {
				
				if (fitlerValue.Equals ("Days")) {
					string[] dayOptions = filterList.ToArray();

					if(dayOptions.Length > 0){
						filterAgendaList (dayOptions, false);
					}
				}else if (fitlerValue.Equals ("Locations")) {
					string[] roomOptions = filterRoomList.ToArray();

					if(roomOptions.Length >0){
						filterAgendaList (roomOptions, true);
					}
				}else if (fitlerValue.Equals ("Clear Filter")) {
					agendaListView.BeginRefresh();
					isFilterApplyed = false;
					// Every shortDate made by changeDateFormat contains a hyphen, so this
					// condition keeps every item and restores the full list.
					agendaListView.ItemsSource = agendaList.Where (p => p.shortDate.Contains ("-")).OrderBy(p => p.date).ThenBy(p => p.startTime).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
					agendaListView.EndRefresh();
				}
			}
		}

		async void filterAgendaList(string[] options, bool fromLocation){
			var action = "";
			if (fromLocation)
			{
				action = "SELECT ROOM:";
			} else {
				action = "SELECT DAY:";
			}
			action =	await DisplayActionSheet (action, "Cancel", null, options);
			if(action != null){
			// The choice is checked against the rooms first, then against the days. A room match
			// keeps items whose room name contains the choice, ignoring case. A day match keeps
			// items whose shortDate equals it.
			var OutputLocation = filterRoomList.FirstOrDefault (stringToCheck => stringToCheck.Contains (action));
			var OutputDay = filterList.FirstOrDefault (stringToCheck => stringToCheck.Contains (action));
			if(OutputLocation!=null){
				isFilterApplyed = true;
				agendaListView.ItemsSource = agendaList.Where (p => p.room_name.ToLower().Contains (action.ToLower())).OrderBy(p => p.date).ThenBy(p => p.startTime).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
			}else if(OutputDay!=null){
				isFilterApplyed = true;
				agendaListView.ItemsSource = agendaList.Where(p => p.shortDate.Equals(action)).OrderBy(p => p.date).ThenBy(p => p.startTime).GroupBy(p => changeDateFormat(p.date)).Select(p => new ObservableGroupCollection<string, BQAgenda>(p)).ToList();
			}

		}
	  }

		void speakerListViewOnItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// Resetting the selection at the end lets the same row be tapped again, and a null
			// selection returns here.
			if (agendaListView.SelectedItem == null)
			{
				Debug.WriteLine("Nothing Selected");
				return;

			}

			BQAgenda item = (BQAgenda)e.SelectedItem;
			Navigation.PushAsync (new BQAgendaDetails(item));
			((ListView)sender).SelectedItem = null;
		}

		String changeDateFormat(DateTime date){

			// Produces the weekday, a hyphen, the two-digit day and the month name in invariant
			// culture. This string serves as the list group key, the shortDate and the day filter
			// label.
			return date.ToString("dddd-dd MMMM", CultureInfo.InvariantCulture);
		}

		public void MenuClicked(object sender, EventArgs e){
			Common.menuPage.IsPresented = true; 
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Runs on each appearance, so returning from the detail or feedback pages replaces the
			// list with the full grouped agenda.
			getAgendaList (Constants.Parse_ConferenceID);

		}

	}

}
