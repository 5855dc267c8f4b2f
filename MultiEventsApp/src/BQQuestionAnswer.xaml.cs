/*
 * Shows the questions for one agenda item, adds like data fetched separately, and lets the user
 * sort them by date or by likes and like or unlike each one. Each appearance and each pull to
 * refresh calls getQuestionAnswer, which fetches the questions and passes a load number to
 * getQuetionLikes. That method merges the likes into qnaList and fills the list view, or shows a
 * text label when there are no questions. The load, the sort tabs and the like button all share
 * qnaList, sortingType and loadCount, and each redisplay sorts qnaList into a new list. The other
 * classes are the JSON shapes for questions, like records and the like update sent to the server.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace MultiEventsApp
{   
    public partial class BQQuestionAnswer : BQParentPage
    {
        /// <summary>
        /// Only getQuestionAnswer fills this, and it stays null until the first fetch returns,
        /// which the sort handlers check. Its indexes are what updateQuestionLike reads from a
        /// button's ClassId.
        /// </summary>
        public ObservableCollection<BQQnA> qnaList { get; set; }
        string agenda_Id = "";
        /// <summary>
        /// Replaced on each likes fetch; the empty instance only keeps it non-null before the first
        /// one.
        /// </summary>
        BQQnALikeList QALikeList = new BQQnALikeList();

        /// <summary>
        /// Either "All" (oldest question first) or "Popular" (most likes first); any value other
        /// than "Popular" sorts like "All".
        /// </summary>
        string sortingType = "All";

        /// <summary>
        /// Counts the loads; only the latest one applies its likes and keeps the 30-minute reload
        /// going, and leaving the page ends it.
        /// </summary>
        int loadCount = 0;

        /// <summary>
        /// agendaId chooses which questions load. Nothing is fetched here: the first load starts in
        /// OnAppearing. Tapping the action bar pops this page.
        /// </summary>
        public BQQuestionAnswer(string agendaId)
        {
            InitializeComponent();
            agenda_Id = agendaId;
            var backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(backTapGestureRecognizer);
        }

        /// <summary>
        /// Async void, so the pull-to-refresh command and OnAppearing cannot await it or catch its
        /// exceptions; they go on at once.
        /// </summary>
        async void getQuestionAnswer(String agenda_Id) {
            // The number is taken before the await, so a later load, or leaving the page, can mark
            // this load stale while its fetch is still running.
            int load = ++loadCount;
            qnaList = await App.ParseApiManagerObject.GetQuestionAnswersAsync(agenda_Id);
            getQuetionLikes(load);

            // Reload the questions once after 30 minutes
            Device.StartTimer(TimeSpan.FromMinutes(30), () =>
            {
                if (load == loadCount)
                    getQuestionAnswer(agenda_Id);
                // Returning false makes the timer fire once; the reload starts the next timer.
                return false;
            });
        }

        private async void getQuetionLikes(int load)
        {
            // Likes are fetched for the whole conference, not for the agenda item; records for
            // other questions match no row below.
            QALikeList = await App.ParseApiManagerObject.GetQuestionLikesAsync(Constants.Parse_ConferenceID);
            // A newer load has replaced qnaList and applies its own likes.
            if (load != loadCount)
                return;

            if(qnaList.Count>0)
            {
                // Each like record is checked against every question. The current user's record
                // for a question sets the button text: a stored like of 1 shows "UNLIKE", anything
                // else shows "LIKE". Every record for a question adds its like value to the
                // fetched likeCount, so a count of 2 with records "1", "0" and "1" ends at 4.
                for (var k = 0; k < QALikeList.QnALikeList.Count; k++)
                {
                    for (var j = 0; j < qnaList.Count; j++)
                    {
                        var myQAQuestionID = qnaList[j].question_id;
                        var myQAUserID = qnaList[j].user_id;
                        var qNaID = QALikeList.QnALikeList[k].qNa_id;
                        var userID = QALikeList.QnALikeList[k].user_id;
                        // The like value arrives as a string and is parsed here; a non-numeric
                        // value throws a FormatException.
                        var userLike = Convert.ToInt32(QALikeList.QnALikeList[k].like);
                        var likeID = QALikeList.QnALikeList[k].likeId;
                        var mUserID =Common.newUser.ID;
                        if (QALikeList.QnALikeList != null && myQAQuestionID.Equals(qNaID) && mUserID.Equals(userID))
                        {
                            qnaList[j].likeId = likeID;  // mine
                            if (userLike == 1)
                            {
                                qnaList[j].userLike = "UNLIKE";
                            }
                            else
                            {
                                qnaList[j].userLike = "LIKE";
                            }

                        }
                        if (myQAQuestionID.Equals(qNaID))
                        {
                            var like = qnaList[j].likeCount;
                            qnaList[j].likeCount = (like+userLike);
                        }                       

                    }
                }
                // Clearing the stack removes a "No questions available." label left by an earlier
                // empty load before the list is shown again.
                stackQnaView.Children.Clear();
                qnaListView.IsVisible = true;
                // The sort follows sortingType, so a tab chosen before this load finished still
                // takes effect.
                if (sortingType =="Popular")
                {
                    qnaListView.ItemsSource = qnaList.OrderByDescending(x => x.likeCount).ToList();
                }
                else
                {
                    qnaListView.ItemsSource = qnaList.OrderBy(x => x.questionDate).ToList();
                }
            }
            else{
                // With no questions, the list is hidden and a single label takes its place; the
                // clear keeps repeated empty loads from stacking labels.
                if (stackQnaView.Children != null)
                        stackQnaView.Children.Clear();
                qnaListView.IsVisible = false;
                Label noQuestion = new Label
                {
                    Text = "No questions available.",
                    Font = Font.SystemFontOfSize(16),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#3c3c3c")
                };
                stackQnaView.Children.Add(noQuestion);
            }
        }


        public void onAllClicked(object sender, EventArgs e)
        {
            sortingType = "All";
            // Before the first load there is nothing to sort; the load uses sortingType.
            if (qnaList == null)
                return;
            if(qnaList.Count>0)
            {
                // The chosen tab's underline becomes 4 high and orange, and the other becomes 1
                // high and grey.
                qnaListView.IsRefreshing = true;
                stackLayoutAllBottom.HeightRequest = 4;
                stackLayoutPopularBottom.HeightRequest = 1;
                stackLayoutAllBottom.BackgroundColor = Color.FromHex("#FF6600");
                stackLayoutPopularBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                qnaListView.IsVisible = true;
                // The sorted copy is a new list, so qnaList keeps its fetched order and the
                // indexes used by updateQuestionLike stay fixed.
                qnaListView.ItemsSource = qnaList.OrderBy(x => x.questionDate).ToList();
                qnaListView.EndRefresh();
            }
            else
            {
                // In the empty case the tab underlines are not changed; only the label is shown.
                if (stackQnaView.Children != null)
                    stackQnaView.Children.Clear();
                qnaListView.IsVisible = false;
                Label noQuestion = new Label
                {
                    Text = "No questions available.",
                    Font = Font.SystemFontOfSize(16),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#3c3c3c")
                };
                stackQnaView.Children.Add(noQuestion);
            }
        }

        public void onPopularClicked(object sender, EventArgs e)
        {
            sortingType = "Popular";
            // Before the first load there is nothing to sort; the load uses sortingType.
            if (qnaList == null)
                return;
            if (qnaList.Count>0)
            {
                qnaListView.IsRefreshing = true;
                stackLayoutPopularBottom.HeightRequest = 4;
                stackLayoutAllBottom.HeightRequest = 1;
                stackLayoutAllBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                stackLayoutPopularBottom.BackgroundColor = Color.FromHex("#FF6600");
                qnaListView.IsVisible = true;
                // OrderByDescending is stable, so questions with equal counts keep their fetched
                // order.
                qnaListView.ItemsSource = qnaList.OrderByDescending(x => x.likeCount).ToList();
                qnaListView.EndRefresh();
            }
            else
            {
                if (stackQnaView.Children != null)
                    stackQnaView.Children.Clear();
                qnaListView.IsVisible = false;
                Label noQuestion = new Label
                {
                    Text = "No questions available.",
                    Font = Font.SystemFontOfSize(16),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#3c3c3c")
                };
                stackQnaView.Children.Add(noQuestion);
            }
        }


        public void sortQuestionList(string sortType)
        {
           
        }


        public async void updateQuestionLike(object sender, EventArgs e)
        {
            Button likeButton = (Button)sender;
            // ClassId must hold a number that is used as an index into qnaList; a non-number
            // throws here, and an out-of-range index fails on the next line.
            int classIdInt = Convert.ToInt32(likeButton.ClassId);

                var QuestionID = qnaList[classIdInt].question_id;

                // The count and the button text are saved before the change so a failed update can
                // put them back.
                var intLikeCount = qnaList[classIdInt].likeCount;
                var likeButtonText = likeButton.Text;
                var Like = 1;
                // The button text sets the direction. "LIKE" sends 1 and raises the count by one;
                // anything else sends 0 and lowers it by one. The local row changes before the
                // server answers and changes back if it fails.
                if (likeButtonText.Equals("LIKE"))
                {
                    Like = 1;
                    qnaList[classIdInt].userLike = "UNLIKE";
                    qnaList[classIdInt].likeCount = (intLikeCount + 1);                   
                }
                else
                {
                    Like = 0;
                    qnaList[classIdInt].userLike = "LIKE";
                    qnaList[classIdInt].likeCount = (intLikeCount - 1);
                }

            // The request carries the application, question, direction, user and like record ids;
            // its constructor starts every string as "".
            BQQnALikeUpdate qnaLikeData = new BQQnALikeUpdate();
            qnaLikeData.application_id = Constants.Parse_ConferenceID;
            qnaLikeData.qNa_id = QuestionID;
            qnaLikeData.like = Like;
            qnaLikeData.user_id = Common.newUser.ID ?? "";
            // The current user's like record, found in getQuetionLikes or made by an earlier
            // tap; "" when the user has none yet.
            qnaLikeData.likeId = qnaList[classIdInt].likeId;
            // Only the exact string "Success" counts as success; any other reply takes the failure
            // branch.
            var result = await App.ParseApiManagerObject.UpdateQnALikeAsync(qnaLikeData);


            if ((result).Equals("Success"))
            {
                // Copying likeId back puts whatever the request object holds after the call into
                // the row, so the next tap on this question sends it.
                qnaList[classIdInt].likeId = qnaLikeData.likeId;
                // BQQnA raises no change notifications, so assigning a freshly sorted list is what
                // shows the new count and text, and in Popular it also moves the row.
                if (sortingType == "Popular")
                {
                    qnaListView.ItemsSource = qnaList.OrderByDescending(x => x.likeCount).ToList();
                }
                else
                {
                    qnaListView.ItemsSource = qnaList.OrderBy(x => x.questionDate).ToList();
                }
            }
            else
            {
                // The row goes back to what the server still holds.
                qnaList[classIdInt].userLike = likeButtonText;
                qnaList[classIdInt].likeCount = intLikeCount;
                await DisplayAlert("Error", "Please try again.", "Ok.");
            }
        }       

        public void goToPostQuetion(object sender, EventArgs e)
        {
            // The post page gets the same agenda id. When it is popped, OnAppearing here runs
            // again and reloads the questions.
            Navigation.PushAsync(new BQPostQuetionPage(agenda_Id));
        }

        protected override void OnAppearing()
        {
            // Set the command to trigger on pull to refresh
            base.OnAppearing();
            // The command is replaced on every appearance. A pull starts a new load, which ends
            // the previous load's timer, and the spinner is cleared at once rather than when the
            // fetch completes.
            qnaListView.RefreshCommand = new Command(() =>
            {
                getQuestionAnswer(agenda_Id);
                qnaListView.IsRefreshing = false;
            });
            getQuestionAnswer(agenda_Id);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Ends the 30-minute reloads; the next appearance loads again and restarts them.
            loadCount++;
        }

        public void onListTapped(object sender, SelectedItemChangedEventArgs e)
        {
            // null out the selection so no row appears selected.
            var MyListview = (ListView)sender;
            MyListview.SelectedItem = null; 
        }
    }


    /// <summary>
    /// One question row as the server sends it. userLike holds the like button text and likeCount
    /// the total shown; getQuetionLikes and updateQuestionLike both change them in place.
    /// </summary>
    public class BQQnA
    {
        [JsonProperty(PropertyName = "question_Title")]
        public string question_Title { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int id { get; set; }

        [JsonProperty(PropertyName = "question_descp")]
        public string question_descp { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string user_id { get; set; }

        [JsonProperty(PropertyName = "question_id")]
        public string question_id { get; set; }

        [JsonProperty(PropertyName = "agenda_id")]
        public string agenda_id { get; set; }

        [JsonProperty(PropertyName = "questionTime")]
        public string questionTime { get; set; }

        [JsonProperty(PropertyName = "questionDate")]
        public DateTime questionDate { get; set; }

        [JsonProperty(PropertyName = "userLike")]
        public string userLike { get; set; }

        [JsonProperty(PropertyName = "likeId")]
        public string likeId { get; set; }

        [JsonProperty(PropertyName = "likeCount")]
        public int likeCount { get; set; }
    }

    /// <summary>
    /// Holds questions in a List created in the constructor, so Add never meets null.
    /// </summary>
    public class BQQnAList
    {
        public List<BQQnA> QnAList;

        public BQQnAList()
        {
            QnAList = new List<BQQnA>();
        }

        public void Add(BQQnA qnaList)
        {
            QnAList.Add(qnaList);
        }
    }

     /// <summary>
     /// One like record. like is a string that getQuetionLikes parses as an integer, with 1 meaning
     /// liked, and likeId identifies the record.
     /// </summary>
     public class BQQnALikes
    {
        [JsonProperty(PropertyName = "user_id")]
        public string user_id { get; set; }

        [JsonProperty(PropertyName = "like")]
        public string like { get; set; }

        [JsonProperty(PropertyName = "qNa_id")]
        public string qNa_id { get; set; }

        [JsonProperty(PropertyName = "likeId")]
        public string likeId { get; set; }
    }

    /// <summary>
    /// The list starts empty, so when nothing is added the loops in getQuetionLikes run zero times
    /// and no counts change.
    /// </summary>
    public class BQQnALikeList
    {
        public List<BQQnALikes> QnALikeList;

        public BQQnALikeList()
        {
            QnALikeList = new List<BQQnALikes>();
        }

        public void Add(BQQnALikes qnaLikeList)
        {
            QnALikeList.Add(qnaLikeList);
        }
    }

     /// <summary>
     /// Body of a like update. The constructor sets every string to "" and like to 0, so any field
     /// the page leaves unset is sent as an empty string, not null.
     /// </summary>
     public class BQQnALikeUpdate
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string user_id { get; set; }


        [JsonProperty(PropertyName = "like")]
        public int like { get; set; }

        [JsonProperty(PropertyName = "qNa_id")]
        public string qNa_id { get; set; }

        [JsonProperty(PropertyName = "application_id")]
        public string application_id { get; set; }

        [JsonProperty(PropertyName = "likeId")]
        public string likeId { get; set; }
        public BQQnALikeUpdate()
        {
            ID = "";
            user_id = "";
            like = 0;
            qNa_id = "";
            likeId = "";
            application_id = "";
        }
    }
}
