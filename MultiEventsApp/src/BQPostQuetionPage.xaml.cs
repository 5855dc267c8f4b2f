/*
 * Posts a question about one agenda item for Common.newUser. The constructor stores the agenda id
 * and makes a tap on stackLayoutActionBar pop the page. postQuestion builds a BQQnA from the
 * user's ID, the two text fields and that id, then sends it through
 * App.ParseApiManagerObject.postQuestionAsync. When the reply is exactly "Success", it shows a
 * confirmation and then pops the page.
 */
using System;
using Xamarin.Forms;

namespace MultiEventsApp
{
    public partial class BQPostQuetionPage : BQParentPage
    {
        string agenda_Id = "";

        public BQPostQuetionPage(string agendaId)
        {
            InitializeComponent();

            var backTapArrow = new TapGestureRecognizer();
            backTapArrow.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(backTapArrow);
            agenda_Id = agendaId;
        }

        /// <summary>
        /// The post button stays disabled while the request runs, so one tap posts one question.
        /// </summary>
        public async void postQuestion(object sender, EventArgs e)
        {
            btnPost.IsEnabled = false;

            var question = new BQQnA();
            question.user_id = Common.newUser.ID;
            // Empty fields are sent as empty strings rather than null.
            question.question_Title = txtQuestionTitle.Text ?? "";
            question.question_descp = txtQuestion.Text ?? "";
            question.agenda_id = agenda_Id;

            string responseString = await App.ParseApiManagerObject.postQuestionAsync(question);

            if (responseString.Equals("Success"))
            {
                await DisplayAlert("", "Your question has been posted.", "OK");
                await Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", "Please try again.", "OK");
            }
            btnPost.IsEnabled = true;
        }
    }
}
