/*
 * Shows a fixed five-question rating survey on a Xamarin.Forms page, loads the user's earlier
 * answers from the backend, and submits new ones. The constructor checks connectivity.
 * getComeptionDetails then builds the question list locally, fetches stored answers and hands both
 * to updateUI. updateUI fills one picker per question and locks each picker whose question already
 * has a stored answer. Position i in questionAns is tied to pickerDD(i+1), lblQuestion(i+1) and
 * btnAns(i+1) throughout, and each question's isAnswered flag is the state that updateUI and
 * submitClick both read and set. A submit click needs a real choice in all five pickers, asks for
 * confirmation, posts each still-open question through submitAnswer and locks those the backend
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Connectivity;
using Newtonsoft.Json;
namespace MultiEventsApp
{
	
	public partial class BQCompetationPage : BQParentPage
	{

		/// <summary>
		/// Answers already stored for the current user, as returned by the backend; updateUI
		/// matches them against questionAns by question id. It stays null until the fetch in
		/// getComeptionDetails completes.
		/// </summary>
		List<BQUserCompetitionAns> userAns;
		/// <summary>
		/// The five questions in fixed order; entry i drives picker i+1, and its isAnswered flag
		/// records whether that question is locked.
		/// </summary>
		List<BQCompetationQuestion> questionAns;
		List<BQSubmitAnswer> submitAnswerList;

		/// <summary>
		/// These lists mirror each picker's Items: position 0 is "None" and positions 1 to 5 are
		/// the options, so a list index equals the picker's SelectedIndex. updateUI appends to
		/// them, so after one call each holds six entries.
		/// </summary>
		List<string> Q1Ansarray = new List<string>();
		List<string> Q2Ansarray = new List<string>();
		List<string> Q3Ansarray = new List<string>();
		List<string> Q4Ansarray = new List<string>();
		List<string> Q5Ansarray = new List<string>();

		string thanksMessage = "Thank you, your answer is submitted.";
		string alertMessage = "Would you like to submit answer";

		public BQCompetationPage()
		{
			InitializeComponent();

			// Without a connection nothing is fetched and updateUI never runs, so the pickers get
			// no items and only the error text shows.
			if (CrossConnectivity.Current.IsConnected)
			{
				getComeptionDetails(Constants.Parse_CompetationID);
			}
			else
			{
				stackLayoutError.IsVisible = true;
				lblError.Text = Constants.ALERT_MESSAGE_INTERNET_NOT_CONNECTED;
			}
		}

		/// <summary>
		/// The questions are built in code, not loaded. Each objectId must equal the question id
		/// the backend stores with an answer, or an earlier answer is not recognised and that
		/// question stays open. Every question offers the options "1" to "5".
		/// </summary>
		List<BQCompetationQuestion> getCompetitionQuestions()
		{
			List<BQCompetationQuestion> questionList = new List<BQCompetationQuestion>();

			BQCompetationQuestion question = new BQCompetationQuestion();
			question.competitionQuestion = "Q1: When it comes to ‘SIMPLICITY’, I live this value (1 being never and 5 always)";
			question.applicationId = Constants.Parse_ConferenceID;
			question.CompetitionId = Constants.Parse_CompetationID;
			question.ansOption1 = "1";
			question.ansOption2 = "2";
			question.ansOption3 = "3";
			question.ansOption4 = "4";
			question.ansOption5 = "5";
			question.objectId = "xIWZpSE1h1";
						
			questionList.Add(question);

			BQCompetationQuestion question1 = new BQCompetationQuestion();
			question1.competitionQuestion = "Q2: When it comes to ‘TOGETHER’, I live this value (1 being never and 5 always)";
			question1.applicationId = Constants.Parse_ConferenceID;
			question1.CompetitionId = Constants.Parse_CompetationID;
			question1.ansOption1 = "1";
			question1.ansOption2 = "2";
			question1.ansOption3 = "3";
			question1.ansOption4 = "4";
			question1.ansOption5 = "5";
			question1.objectId = "IAoI1TqRxq";
						
			questionList.Add(question1);

			BQCompetationQuestion question2 = new BQCompetationQuestion();
			question2.competitionQuestion = "Q3: When it comes to ‘EXCELLENCE’, I live this value (1 being never and 5 always)";
			question2.applicationId = Constants.Parse_ConferenceID;
			question2.CompetitionId = Constants.Parse_CompetationID;
			question2.ansOption1 = "1";
			question2.ansOption2 = "2";
			question2.ansOption3 = "3";
			question2.ansOption4 = "4";
			question2.ansOption5 = "5";
			question2.objectId = "Eg46eKnN7d";
						
			questionList.Add(question2);

			BQCompetationQuestion question3 = new BQCompetationQuestion();
			question3.competitionQuestion = "Q4: When it comes to ‘HUMILITY’, I live this value (1 being never and 5 always)";
			question3.applicationId = Constants.Parse_ConferenceID;
			question3.CompetitionId = Constants.Parse_CompetationID;
			question3.ansOption1 = "1";
			question3.ansOption2 = "2";
			question3.ansOption3 = "3";
			question3.ansOption4 = "4";
			question3.ansOption5 = "5";
			question3.objectId = "YTGfXRjijF";
						
			questionList.Add(question3);

			BQCompetationQuestion question4 = new BQCompetationQuestion();
			question4.competitionQuestion = "Q5: When it comes to ‘CURIOSITY’, I live this value (1 being never and 5 always)";
			question4.applicationId = Constants.Parse_ConferenceID;
			question4.CompetitionId = Constants.Parse_CompetationID;
			question4.ansOption1 = "1";
			question4.ansOption2 = "2";
			question4.ansOption3 = "3";
			question4.ansOption4 = "4";
			question4.ansOption5 = "5";
			question4.objectId = "MTeU23U9p1";

			questionList.Add(question4);

			return questionList;
		}

		/// <summary>
		/// Loads the user's earlier answers, then shows the survey. Both branches call updateUI,
		/// and since questionAns always has five entries, the survey shows whenever the fetch does
		/// not throw. On an exception, the pickers stay hidden and the error shows.
		/// </summary>
		async void getComeptionDetails(string competitionId)
		{
			activityIndicaor.IsVisible = true;

			try
			{
				this.questionAns = getCompetitionQuestions();
				// Common.newUser must already be set when this page is built. The activity
				// indicator stays visible while this call is awaited.
				this.userAns = await App.ParseApiManagerObject.IsAlreadyAnsweredAsyncNew(Common.newUser.ID);

				if (userAns.Count > 0)
				{
					updateUI();
				}
				else if (questionAns.Count > 0)
				{
					updateUI();
				}
			}
			catch (Exception e)
			{
				activityIndicaor.IsVisible = false;
				stackLayoutError.IsVisible = true;
				lblError.Text = e.Message;
			}

			// This line runs after both the success path and the catch path, so the indicator is
			// hidden either way.
			activityIndicaor.IsVisible = false;
		}

		/// <summary>
		/// Returns the backend's message, or "" when the answer was not stored, and then tells the
		/// user. Callers treat an empty result as "not stored" and leave that question unlocked. A
		/// null answer (already stored) is not sent.
		/// </summary>
		async Task<string> submitAnswer(BQSubmitAnswer answer)
		{
			string message = "";
			if (answer == null)
				return message;

			try
			{
				message = await App.ParseApiManagerObject.submitAnswerAsync(answer);

			}
			catch (Exception e) { }
			// Any reply other than exactly "Success" counts as failure, including an exception
			// swallowed above. Each failed answer shows its own alert, so one submit can raise up
			// to five alerts.
			if (message != "Success")
			{
				message = "";
				await DisplayAlert("Error", "Please try again.", "OK");
			}
			return message;

		}

		/// <summary>
		/// Starts submitClick without awaiting it, so the handler returns at once and the
		/// submission carries on after it.
		/// </summary>
		async void OnAns5Clicked(object sender, System.EventArgs e)
		{
			submitClick();
		}


		/// <summary>
		/// Opens the app's side menu through the shared menu page.
		/// </summary>
		public void MenuClicked(object sender, System.EventArgs e)
		{
			Common.menuPage.IsPresented = true;
		}

		/// <summary>
		/// Fills all five pickers from questionAns and restores stored answers. Example: question 1
		/// has a stored answerSelected of "4", so Q1Ansarray is None,1,2,3,4,5, the match is at
		/// position 4, and pickerDD1 shows "4" and is disabled. If the stored text matches no
		/// option, index stays 0 and the locked picker shows "None". With no stored answer, the
		/// picker is left on "None" and editable.
		/// </summary>
		void updateUI()
		{

			btnAns5.IsVisible = true;

			pickerDD1.IsVisible = true;
			pickerDD2.IsVisible = true;
			pickerDD3.IsVisible = true;
			pickerDD4.IsVisible = true;
			pickerDD5.IsVisible = true;


			for (int i = 0; i < questionAns.Count; i++)
			{
				if (i == 0)
				{
					lblQuestion1.Text = this.questionAns[i].competitionQuestion;

					Q1Ansarray.Add("None");
					Q1Ansarray.Add(this.questionAns[i].ansOption1);
					Q1Ansarray.Add(this.questionAns[i].ansOption2);
					Q1Ansarray.Add(this.questionAns[i].ansOption3);
					Q1Ansarray.Add(this.questionAns[i].ansOption4);
					Q1Ansarray.Add(this.questionAns[i].ansOption5);

					foreach (var val in Q1Ansarray)
					{
						// A null option becomes an empty item, which keeps picker positions
						// aligned with Q1Ansarray.
						pickerDD1.Items.Add(val ?? "");
					}
					int index = 0;
					// Every stored record for this question is checked. If several match, the
					// selected index comes from the last one whose text equals an option.
					for (int k = 0; k < userAns.Count; k++)
					{
						if (this.questionAns[i].objectId.Equals(this.userAns[k].CompetionsQestionId))
						{
							btnAns1.BackgroundColor = Color.FromHex("#ff6600");
							pickerDD1.BackgroundColor = Color.Gray;
							pickerDD1.IsEnabled = false;
							// Marking the question answered makes submitClick skip it.
							this.questionAns[i].isAnswered = true;
							for (int l = 0; l < Q1Ansarray.Count; l++)
							{
								if (Q1Ansarray[l].Equals(this.userAns[k].answerSelected))
								{
									index = l;
								}
							}

						}

					}
					pickerDD1.SelectedIndex = index;
						
				}
					// The blocks for questions 2 to 5 repeat the question 1 logic, each with its
					// own list, picker, label and button.
					if (i == 1)
					{
						lblQuestion2.Text = this.questionAns[i].competitionQuestion;

						Q2Ansarray.Add("None");
					Q2Ansarray.Add(this.questionAns[i].ansOption1);
					Q2Ansarray.Add(this.questionAns[i].ansOption2);
					Q2Ansarray.Add(this.questionAns[i].ansOption3);
					Q2Ansarray.Add(this.questionAns[i].ansOption4);
					Q2Ansarray.Add(this.questionAns[i].ansOption5);

						foreach (var val in Q2Ansarray)
						{
							pickerDD2.Items.Add(val ?? "");
						}
						int index = 0;
						for (int k = 0; k < userAns.Count; k++)
						{
							if (this.questionAns[i].objectId.Equals(this.userAns[k].CompetionsQestionId))
							{
								btnAns2.BackgroundColor = Color.FromHex("#ff6600");
								pickerDD2.BackgroundColor = Color.Gray;
								pickerDD2.IsEnabled = false;
								this.questionAns[i].isAnswered = true;
								for (int l = 0; l < Q2Ansarray.Count; l++)
								{
									if (Q2Ansarray[l].Equals(this.userAns[k].answerSelected))
									{
										index = l;
									}
								}
							}
						}
						pickerDD2.SelectedIndex = index;
					}
					if (i == 2)
					{
						lblQuestion3.Text = this.questionAns[i].competitionQuestion;


						Q3Ansarray.Add("None");
					Q3Ansarray.Add(this.questionAns[i].ansOption1);
					Q3Ansarray.Add(this.questionAns[i].ansOption2);
					Q3Ansarray.Add(this.questionAns[i].ansOption3);
					Q3Ansarray.Add(this.questionAns[i].ansOption4);
					Q3Ansarray.Add(this.questionAns[i].ansOption5);

						foreach (var val in Q3Ansarray)
						{
							pickerDD3.Items.Add(val ?? "");
						}
						int index = 0;
						for (int k = 0; k < userAns.Count; k++)
						{
							if (this.questionAns[i].objectId.Equals(this.userAns[k].CompetionsQestionId))
							{
								btnAns3.BackgroundColor = Color.FromHex("#ff6600");
								pickerDD3.BackgroundColor = Color.Gray;
								pickerDD3.IsEnabled = false;

								this.questionAns[i].isAnswered = true;
								for (int l = 0; l < Q3Ansarray.Count; l++)
								{
									if (Q3Ansarray[l].Equals(this.userAns[k].answerSelected))
									{
										index = l;
									}
								}

							}
						}
						pickerDD3.SelectedIndex = index;							
					}
					if (i == 3)
					{
						lblQuestion4.Text = this.questionAns[i].competitionQuestion;


						Q4Ansarray.Add("None");
					Q4Ansarray.Add(this.questionAns[i].ansOption1);
					Q4Ansarray.Add(this.questionAns[i].ansOption2);
					Q4Ansarray.Add(this.questionAns[i].ansOption3);
					Q4Ansarray.Add(this.questionAns[i].ansOption4);
					Q4Ansarray.Add(this.questionAns[i].ansOption5);

						foreach (var val in Q4Ansarray)
						{
							pickerDD4.Items.Add(val ?? "");
						}
						int index = 0;
						for (int k = 0; k < userAns.Count; k++)
						{
							if (this.questionAns[i].objectId.Equals(this.userAns[k].CompetionsQestionId))
							{
								btnAns4.BackgroundColor = Color.FromHex("#ff6600");
								pickerDD4.BackgroundColor = Color.Gray;
								pickerDD4.IsEnabled = false;

								this.questionAns[i].isAnswered = true;
								for (int l = 0; l < Q4Ansarray.Count; l++)
								{
									if (Q4Ansarray[l].Equals(this.userAns[k].answerSelected))
									{
										index = l;
									}
								}
							}
						}

						pickerDD4.SelectedIndex = index;	
					}
					if (i == 4)
					{
						lblQuestion5.Text = this.questionAns[i].competitionQuestion;

						Q5Ansarray.Add("None");
					Q5Ansarray.Add(this.questionAns[i].ansOption1);
					Q5Ansarray.Add(this.questionAns[i].ansOption2);
					Q5Ansarray.Add(this.questionAns[i].ansOption3);
					Q5Ansarray.Add(this.questionAns[i].ansOption4);
					Q5Ansarray.Add(this.questionAns[i].ansOption5);


						foreach (var val in Q5Ansarray)
						{
							pickerDD5.Items.Add(val ?? "");
						}
						int index = 0;
						for (int k = 0; k < userAns.Count; k++)
						{
							if (this.questionAns[i].objectId.Equals(this.userAns[k].CompetionsQestionId))
							{
								btnAns5.BackgroundColor = Color.FromHex("#ff6600");
								pickerDD5.BackgroundColor = Color.Gray;
								pickerDD5.IsEnabled = false;
								this.questionAns[i].isAnswered = true;
								for (int l = 0; l < Q5Ansarray.Count; l++)
								{
									if (Q5Ansarray[l].Equals(this.userAns[k].answerSelected))
									{
										index = l;
									}
								}
							}
						}
						pickerDD5.SelectedIndex = index;	  


					}
				
			}
		}

		/// <summary>
		/// Shows the pickers and button again, then checks the choices and submits.
		/// </summary>
		async void submitClick()
		{
			btnAns5.IsVisible = true;

			pickerDD1.IsVisible = true;
			pickerDD2.IsVisible = true;
			pickerDD3.IsVisible = true;
			pickerDD4.IsVisible = true;
			pickerDD5.IsVisible = true;

			BQSubmitAnswer answer1 = null;
			BQSubmitAnswer answer2 = null;
			BQSubmitAnswer answer3 = null;
			BQSubmitAnswer answer4 = null;
			BQSubmitAnswer answer5 = null;
			// Every picker must be past "None", locked ones included. A locked picker normally
			// shows its stored choice, so it passes this check.
			if(pickerDD1.SelectedIndex >0 && pickerDD2.SelectedIndex >0 && pickerDD3.SelectedIndex >0 && pickerDD4.SelectedIndex >0 && pickerDD5.SelectedIndex >0 ){
			// Sends while any question is not answered yet. When all were stored earlier, the click
			// does nothing, and no prompt is shown.
			if (questionAns[0].isAnswered == false || questionAns[1].isAnswered == false || questionAns[2].isAnswered == false || questionAns[3].isAnswered == false || questionAns[4].isAnswered == false)
			{

				// Index 0 is "None", so only a real choice builds an answer. The outer check
				// already guarantees this for all five. An answer stored earlier is not built again.
				if (pickerDD1.SelectedIndex > 0 && !questionAns[0].isAnswered)
				{
					answer1 = new BQSubmitAnswer();
					answer1.UserId = Common.newUser.ID;
					answer1.applicationId = Constants.Parse_ConferenceID;
					answer1.CompetitionQuestionId = this.questionAns[0].objectId;
					// The answer sent is the picker's item text, such as "3", not its index.
					answer1.AnswerSeleted = pickerDD1.Items[pickerDD1.SelectedIndex];
				}
				if (pickerDD2.SelectedIndex > 0 && !questionAns[1].isAnswered)
				{
					answer2 = new BQSubmitAnswer();
					answer2.UserId = Common.newUser.ID;
					answer2.applicationId = Constants.Parse_ConferenceID;
					answer2.CompetitionQuestionId = this.questionAns[1].objectId;
					answer2.AnswerSeleted = pickerDD2.Items[pickerDD2.SelectedIndex];
				}
				if (pickerDD3.SelectedIndex > 0 && !questionAns[2].isAnswered)
				{
					answer3 = new BQSubmitAnswer();
					answer3.UserId = Common.newUser.ID;
					answer3.applicationId = Constants.Parse_ConferenceID;
					answer3.CompetitionQuestionId = this.questionAns[2].objectId;
					answer3.AnswerSeleted = pickerDD3.Items[pickerDD3.SelectedIndex];
				}
				if (pickerDD4.SelectedIndex > 0 && !questionAns[3].isAnswered)
				{
					answer4 = new BQSubmitAnswer();
					answer4.UserId = Common.newUser.ID;
					answer4.applicationId = Constants.Parse_ConferenceID;
					answer4.CompetitionQuestionId = this.questionAns[3].objectId;
					answer4.AnswerSeleted = pickerDD4.Items[pickerDD4.SelectedIndex];
				}
				if (pickerDD5.SelectedIndex > 0 && !questionAns[4].isAnswered)
				{
					answer5 = new BQSubmitAnswer();
					answer5.UserId = Common.newUser.ID;
					answer5.applicationId = Constants.Parse_ConferenceID;
					answer5.CompetitionQuestionId = this.questionAns[4].objectId;
					answer5.AnswerSeleted = pickerDD5.Items[pickerDD5.SelectedIndex];
				}


				// Choosing "No" sends nothing and changes no flag, so the same choices can be
				// submitted again.
				bool result = await DisplayAlert("Alert", alertMessage, "Yes", "No");

				if (result)
				{
					String message1 = "";
					String message2 = "";
					String message3 = "";
					String message4 = "";
					String message5 = "";

					// Answers go out one at a time, in question order. Each question is locked
					// only when its own answer was stored, so after a partial failure some
					// pickers stay editable, and a later click sends just those.
					message1 = await submitAnswer(answer1);

					// A non-empty reply can only be "Success", so this question is locked the same
					// way updateUI locks a stored one.
					if (message1.Length > 0)
					{
						btnAns1.BackgroundColor = Color.FromHex("#ff6600");
						pickerDD1.BackgroundColor = Color.Gray;
						questionAns[0].isAnswered = true;
						pickerDD1.IsEnabled = false;
					}

					message2 = await submitAnswer(answer2);

					if (message2.Length > 0)
					{
						btnAns2.BackgroundColor = Color.FromHex("#ff6600");
						pickerDD2.BackgroundColor = Color.Gray;
						questionAns[1].isAnswered = true;
						pickerDD2.IsEnabled = false;
					}

					message3 = await submitAnswer(answer3);

					if (message3.Length > 0)
					{
						btnAns3.BackgroundColor = Color.FromHex("#ff6600");
						pickerDD3.BackgroundColor = Color.Gray;
						questionAns[2].isAnswered = true;
						pickerDD3.IsEnabled = false;
					}

					message4 = await submitAnswer(answer4);

					if (message4.Length > 0)
					{
						btnAns4.BackgroundColor = Color.FromHex("#ff6600");
						pickerDD4.BackgroundColor = Color.Gray;
						questionAns[3].isAnswered = true;
						pickerDD4.IsEnabled = false;
					}

					// answer5 is null when question 5 was stored earlier. submitAnswer then
					// returns "" without a request, and the block below is skipped, so the
					// already-locked picker is left as it is.
					message5 = await submitAnswer(answer5);

					if (message5.Length > 0)
					{
						btnAns5.BackgroundColor = Color.FromHex("#ff6600");
						pickerDD5.BackgroundColor = Color.Gray;
						questionAns[4].isAnswered = true;
						pickerDD5.IsEnabled = false;
					}


				}
			}
			}else{
				// Shown when any picker is still on "None", or has no selection at all (index -1),
				// as happens when updateUI never ran.
				await DisplayAlert("Alert", "Please select all answers.", "Ok");
			}
		}
	}

	/// <summary>
	/// Body of one posted answer; Json.NET writes each property under the key named in its
	/// attribute.
	/// </summary>
	public class BQSubmitAnswer
	{
		
		[JsonProperty(PropertyName = "application_id")]
		public string applicationId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "competition_questionId")]
		public string CompetitionQuestionId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "answerSeleted")]
		public string AnswerSeleted
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "user_id")]
		public string UserId
		{
			get;
			set;
		}

		public BQSubmitAnswer()
		{

		}
	}
	public class BQCompetition
	{
		

		[JsonProperty(PropertyName = "Competition_name")]
		public string CompetitionName
		{
			get;
			set;
		}

		public BQCompetition()
		{

		}
	}

	/// <summary>
	/// One survey question. updateUI reads ansOption1 to ansOption5 in that order into picker
	/// positions 1 to 5.
	/// </summary>
	public class BQCompetationQuestion
	{
		[JsonProperty(PropertyName = "competition_question")]
		public string competitionQuestion
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "application_id")]
		public string applicationId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "competition_id")]
		public string CompetitionId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "ans_option1")]
		public string ansOption1
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "ans_option2")]
		public string ansOption2
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "ans_option3")]
		public string ansOption3
		{
			get;
			set;
		}

		/// <summary>
		/// Client-side state set by updateUI and submitClick. It has no attribute, so if this
		/// object is serialized, Json.NET uses the property name itself as the key.
		/// </summary>
		public bool isAnswered{
			get;
			set;
		}

		[JsonProperty(PropertyName = "ans_option4")]
		public string ansOption4
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "ans_option5")]
		public string ansOption5
		{
			get;
			set;
		}

		/// <summary>
		/// The id that updateUI compares with each stored answer's CompetionsQestionId, and that
		/// submitClick sends as CompetitionQuestionId.
		/// </summary>
		[JsonProperty(PropertyName = "objectId")]
		public string objectId
		{
			get;
			set;
		}

		public BQCompetationQuestion()
		{
			// Each question starts open until updateUI finds a stored answer for it or a submit
			// succeeds.
			isAnswered = false;
		}
	}
}
