/*
 * Drives the signed-in app through the agenda, session details, feedback, Q&A and speaker pages,
 * and checks what it shows against seeded backend data. The helpers read lists by their ListView
 * names. Groups reads the grouped ItemsSource, Titles and Session flatten it, and RowViews finds
 * the cell bound to an item so that a button in that row can be clicked. Each test signs in first,
 * moves through pages with TestApp.Menu, Tap, Click and Answer, and uses WaitFor to poll until a
 * page has loaded its data. Tests that write records do so with TestApp.Rest and delete them in
 * finally blocks, so a failed assertion leaves no feedback, questions or sessions behind for later
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MultiEventsApp.Tests
{
    public class AgendaTests
    {
        /// <summary>
        /// Checks that sessions are grouped by day and that another group's workshop is hidden,
        /// along with the time and speaker formats, each filter, the search, and the document's
        /// mail and download buttons.
        /// </summary>
        [Fact]
        public void AgendaShowsTheGroupsSessionsByDayFiltersSearchesAndMailsADocument()
        {
            TestApp.SignIn();
            TestApp.Menu("Agenda");
            // The list fills asynchronously, so the test waits for any title before reading the
            // groups; Groups yields an empty list while ItemsSource is still unset.
            Assert.True(TestApp.WaitFor(() => Titles("agendaListView").Any()));
            var days = Groups("agendaListView");
            Assert.Equal(new[] { "Welcome and Opening Keynote", "Retail Strategy 2028", "Group A Workshop: Store Leadership" },
                days.Single(d => d.Key == "Monday-14 June").Select(s => s.title));
            Assert.Equal(new[] { "People and Culture", "Finance Update" }, days.Single(d => d.Key == "Tuesday-15 June").Select(s => s.title));
            // The group B workshop is absent, so the list holds only the signed-in attendee's
            // group.
            Assert.DoesNotContain("Group B Workshop: Field Operations", Titles("agendaListView"));
            // The start time is shown with an "@ " prefix, and several speakers are joined with a
            // comma and a space.
            Assert.Equal("@ 10:30", days.SelectMany(d => d).Single(s => s.title == "Retail Strategy 2028").startTime);
            Assert.Equal("Priya Shah, Marcus Brown", days.SelectMany(d => d).Single(s => s.title == "Retail Strategy 2028").speaker_names);

            // Each filter round opens the filter sheet, picks a category and then a value from the
            // dialogs that follow.
            TestApp.Tap("stackLayoutFilter");
            TestApp.Answer("Days");
            TestApp.Answer("Tuesday-15 June");
            Assert.Equal(new[] { "Tuesday-15 June" }, Groups("agendaListView").Select(d => d.Key));
            TestApp.Tap("stackLayoutFilter");
            TestApp.Answer("Locations");
            TestApp.Answer("Room A");
            // The Room A result includes a Monday session although Tuesday was chosen just before,
            // so choosing a location replaces the day filter rather than narrowing it.
            Assert.Equal(new[] { "Retail Strategy 2028", "Finance Update" }, Titles("agendaListView"));
            TestApp.Tap("stackLayoutFilter");
            TestApp.Answer("Clear Filter");
            Assert.Contains("Welcome and Opening Keynote", Titles("agendaListView"));
            // The upper-case query still finds sessions, so the search ignores case.
            TestApp.Type("searchProfileControl", "MARCUS");
            Assert.Equal(new[] { "Retail Strategy 2028", "Finance Update" }, Titles("agendaListView"));
            // The search is cleared so that the session about to be opened is back in the list;
            // Open needs exactly one row with that title.
            TestApp.Type("searchProfileControl", "");

            Open("agendaListView", "Welcome and Opening Keynote");
            // The details page fills after navigation, so the test waits until the event title
            // label has text.
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaDetails && TestApp.View<Label>("lblEventTitle").Text != null));
            Assert.Equal("Jordan Lee opens the conference with the year in review and the plan for the year ahead.", TestApp.View<Label>("lblSessionDescription").Text);
            // The speaker label keeps a leading space before the names.
            Assert.Equal(" Jordan Lee", TestApp.View<Label>("lblSpeakerName").Text);
            Assert.Equal("Main Hall", TestApp.View<Label>("lblLocation").Text);
            Assert.Contains(Views<Label>(), l => l.Text == "Keynote slides");

            // EMAIL mails the document link, and LastMail reads the newest mail sent to
            // TestApp.Email, whose message text must carry the document URL.
            TestApp.Click(Views<Button>().First(b => b.Text == "EMAIL"));
            Assert.True(TestApp.WaitFor(() => TestApp.Alert == "Mail sent with content details."));
            Assert.Contains("http://conference.example/documents/keynote-slides.pdf", (string)TestApp.LastMail(TestApp.Email)["message"]["text"]);
            TestApp.Answer("OK");
            // DOWNLOAD hands the document URL to the platform, and HeadlessPlatform records it in
            // OpenedUris.
            TestApp.Click(Views<Button>().First(b => b.Text == "DOWNLOAD"));
            Assert.Contains(new Uri("http://conference.example/documents/keynote-slides.pdf"), HeadlessPlatform.OpenedUris);
        }

        // The JSON "date" is the start text; the DateTime date is the app's own.
        [Fact]
        public void AgendaGoesToJsonAndBackUnderItsFieldNames()
        {
            // The DateTime is given a different value from startDate, so the assertions prove that
            // "date" in the JSON carries the start text both when writing and when reading back
            // into startDate.
            string json = JsonConvert.SerializeObject(new BQAgenda { title = "Finance Update", startDate = "15/06/2027 11:00:00", date = new DateTime(2027, 6, 15) });
            Assert.Equal("15/06/2027 11:00:00", (string)JObject.Parse(json)["date"]);
            Assert.Equal("15/06/2027 11:00:00", JsonConvert.DeserializeObject<BQAgenda>(json).startDate);
        }

        /// <summary>
        /// Uses a seeded session that has already ended and the sample attendee's feedback on it.
        /// </summary>
        [Fact]
        public void FeedbackOnAFinishedSessionIsSavedAndTheListShowsItRated()
        {
            const string title = "Pre-conference Briefing", agendaId = "agenda0007";
            // Feedback is also deleted before the try, so a record left by an earlier failed run
            // cannot leave the feedback button disabled from the start.
            DeleteFeedback(agendaId);
            try
            {
                TestApp.SignIn();
                TestApp.Menu("Agenda");
                Assert.True(TestApp.WaitFor(() => Titles("agendaListView").Contains(title)));
                // A past session shows "Finished" in place of its start time, and only such a row
                // shows the feedback button.
                Assert.Equal("Finished", Session(title).startTime);
                Assert.True(FeedbackButton(title).IsVisible);
                Assert.False(FeedbackButton("Welcome and Opening Keynote").IsVisible);

                Open("agendaListView", title);
                Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaDetails && TestApp.View<Label>("lblFooterNav").Text != null));
                Assert.Equal("Finished", TestApp.View<Label>("lblAgendaTime").Text);
                Assert.Equal("LEAVE FEEDBACK", TestApp.View<Label>("lblFooterNav").Text);
                TestApp.Tap("lblFooterStack");
                Assert.IsType<BQAgendaFeedback>(TestApp.Page);

                // Submitting with no star chosen raises an alert and stays on the feedback page.
                TestApp.Click(Views<Button>().Single(b => b.Text == "SUBMIT"));
                Assert.Equal("Please add feedback rating.", TestApp.Alert);
                TestApp.Answer("OK");
                // Tapping star 4 fills stars 1 to 4 and leaves star 5 outlined.
                TestApp.Tap("ratingButton4");
                Assert.Equal(new[] { "star_filled.png", "star_filled.png", "star_filled.png", "star_filled.png", "star_outline.png" },
                    Enumerable.Range(1, 5).Select(i => ((FileImageSource)TestApp.View<Image>("ratingButton" + i).Source).File));
                // 301 characters are typed but the editor keeps 300, so the limit truncates rather
                // than rejecting the input.
                TestApp.Type("txtFeedback", new string('a', 301));
                Assert.Equal(300, TestApp.View<Editor>("txtFeedback").Text.Length);
                TestApp.Type("txtFeedback", "Clear and useful.");
                TestApp.Click(Views<Button>().Single(b => b.Text == "SUBMIT"));

                // After a successful submit the app lands on the previous-sessions list, where
                // this row's feedback button is now disabled.
                Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaListingsPrevious && Titles("agendaListView").Contains(title) && !FeedbackButton(title).IsEnabled));
                // The navigation stack is back to one page, so the details and feedback pages were
                // removed rather than left beneath the list.
                Assert.Single(((NavigationPage)((BQMenu)Common.menuPage).Detail).Navigation.NavigationStack);
                // The saved record is found by AgendaId and the sample UserId and holds rating 4
                // and the last text typed, not the 300-character one.
                var saved = TestApp.Find("AgendaFeedback", "AgendaId", agendaId).Single(f => (string)f["UserId"] == "user000001");
                Assert.Equal((4, "Clear and useful."), ((int)saved["Rating"], (string)saved["FeedbackText"]));

                Open("agendaListView", title);
                Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaDetails && TestApp.View<Label>("lblFooterNav").Text != null));
                // Reopening the details disables the footer, so feedback cannot be left twice.
                Assert.False(TestApp.View<StackLayout>("lblFooterStack").IsEnabled);
            }
            finally
            {
                DeleteFeedback(agendaId);
            }
        }

        [Fact]
        public void QuestionsAreListedSortedLikedAndPosted()
        {
            // The GUID makes the title unique, so the finally block finds only this run's question
            // and never a seeded one.
            string title = "Question " + Guid.NewGuid().ToString("N");
            try
            {
                TestApp.SignIn();
                OpenQuestions("Welcome and Opening Keynote");
                Assert.True(TestApp.WaitFor(() => Questions().Any()));
                Assert.DoesNotContain("Parking", Questions().Select(q => q.question_Title));
                // The default ALL order and the POPULAR order differ at the top: POPULAR puts the
                // question with one like first, and ALL brings back the default order.
                Assert.Equal(new[] { "Store investment", "Training" }, Questions().Select(q => q.question_Title).Take(2));
                Assert.Equal(1, Questions().Single(q => q.question_Title == "Training").likeCount);
                TestApp.Click(Views<Button>().Single(b => b.Text == "POPULAR"));
                Assert.Equal("Training", Questions().First().question_Title);
                TestApp.Click(Views<Button>().Single(b => b.Text == "ALL"));
                Assert.Equal("Store investment", Questions().First().question_Title);

                TestApp.Click(Views<Button>().Single(b => b.Text == "POST A QUESTION"));
                Assert.IsType<BQPostQuetionPage>(TestApp.Page);
                TestApp.Type("txtQuestionTitle", title);
                TestApp.Type("txtQuestion", "Will the slides be shared after the keynote?");
                // Posting raises a confirmation alert; after OK the questions page shows the new
                // question last.
                TestApp.Click("btnPost");
                Assert.Equal("Your question has been posted.", TestApp.Alert);
                TestApp.Answer("OK");
                Assert.True(TestApp.WaitFor(() => TestApp.Page is BQQuestionAnswer && Questions().Any(q => q.question_Title == title)));
                Assert.Equal(title, Questions().Last().question_Title);

                // Each click toggles the like, flipping count and text between (1, "UNLIKE") and
                // (0, "LIKE"); the third click leaves it liked.
                TestApp.Click(LikeButton(title));
                Assert.Equal((1, "UNLIKE"), (Question(title).likeCount, LikeButton(title).Text));
                TestApp.Click(LikeButton(title));
                Assert.Equal((0, "LIKE"), (Question(title).likeCount, LikeButton(title).Text));
                TestApp.Click(LikeButton(title));
                // Leaving through the action bar and coming back through the details footer
                // reloads the list, which shows that the like was stored.
                TestApp.Tap("stackLayoutActionBar");
                TestApp.Tap("lblFooterStack");
                Assert.True(TestApp.WaitFor(() => Questions().Any(q => q.question_Title == title)));
                Assert.Equal((1, "UNLIKE"), (Question(title).likeCount, LikeButton(title).Text));
            }
            finally
            {
                // Likes refer to a question through qNa_id, so they are deleted first and the
                // question after them.
                foreach (var question in TestApp.Find("QnADetails", "question_Title", title))
                {
                    foreach (var like in TestApp.Find("QnALikes", "qNa_id", (string)question["objectId"]))
                        TestApp.Rest(HttpMethod.Delete, "classes/QnALikes/" + like["objectId"]);
                    TestApp.Rest(HttpMethod.Delete, "classes/QnADetails/" + question["objectId"]);
                }
            }
        }

        // The half-hourly reload stops while the post page covers the questions and starts again on return.
        [Fact]
        public void QuestionsReloadEveryHalfHourOnlyWhileShown()
        {
            // Ids of questions posted straight to the backend during the test, deleted in the
            // finally block.
            var asked = new List<string>();
            // Ask posts an approved question for agenda0001 as a second user, records its id and
            // returns the title for the visibility check.
            string Ask(string title)
            {
                asked.Add((string)TestApp.Rest(HttpMethod.Post, "classes/QnADetails", new { agenda_id = "agenda0001", application_id = Constants.Parse_ConferenceID, user_id = "user000002", status = "Approved", question_Title = title, question_descp = "Asked while the page was open." })["objectId"]);
                return title;
            }
            try
            {
                TestApp.SignIn();
                OpenQuestions("Welcome and Opening Keynote");
                Assert.True(TestApp.WaitFor(() => Questions().Any()));
                // The page is captured before the post page covers it, so qnaList can still be
                // read while it is hidden.
                var page = (BQQuestionAnswer)TestApp.Page;
                // The helper is given the action that covers the page, a way to create a new
                // question, and a test of whether the page's list holds it.
                TestApp.ReloadsEveryHalfHourOnlyWhileShown(() => TestApp.Click(Views<Button>().Single(b => b.Text == "POST A QUESTION")),
                    () => Ask("Question " + Guid.NewGuid().ToString("N")), title => page.qnaList.Any(q => q.question_Title == title));
            }
            finally
            {
                foreach (var question in asked)
                    TestApp.Rest(HttpMethod.Delete, "classes/QnADetails/" + question);
            }
        }

        [Fact]
        public void EveryQuestionPostedToASessionWithoutQuestionsIsListed()
        {
            string title = "Question session " + Guid.NewGuid().ToString("N");
            // A fresh session on a day of its own, so the Q&A page starts with no questions.
            string agendaId = NewSession(title, "2027-01-10");
            try
            {
                TestApp.SignIn();
                OpenQuestions(title);
                Assert.True(TestApp.WaitFor(() => Views<Label>().Any(l => l.Text == "No questions available.")));

                TestApp.Click(Views<Button>().Single(b => b.Text == "POST A QUESTION"));
                // This first post has empty fields, yet after OK it still appears in the list with
                // an empty title, as the later assertion shows.
                TestApp.Click("btnPost");
                TestApp.Answer("OK");
                TestApp.Click(Views<Button>().Single(b => b.Text == "POST A QUESTION"));
                TestApp.Type("txtQuestionTitle", "Slides");
                TestApp.Type("txtQuestion", "Will the slides be shared?");
                TestApp.Click("btnPost");
                TestApp.Answer("OK");
                // Both posts are listed and the "No questions available." label has gone.
                Assert.True(TestApp.WaitFor(() => TestApp.Page is BQQuestionAnswer && Questions().Count() == 2));
                Assert.Equal(new[] { "", "Slides" }, Questions().Select(q => q.question_Title));
                Assert.DoesNotContain(Views<Label>(), l => l.Text == "No questions available.");
            }
            finally
            {
                // DeleteSession also removes the questions posted here.
                DeleteSession(agendaId);
            }
        }

        [Fact]
        public void SpeakersAreSortedSearchedAndOpenTheirSessions()
        {
            TestApp.SignIn();
            TestApp.Menu("Speakers");
            Assert.True(TestApp.WaitFor(() => Speakers().Any()));
            // By default speakers are sorted A to Z by name.
            Assert.Equal(new[] { "Elena Rossi", "Jordan Lee", "Marcus Brown", "Priya Shah" }, Speakers().Select(s => s.Name));
            TestApp.Tap("stackLayoutSortTime");
            // Sorting by time orders by speaker_time, and the two speakers at 10:30 stay next to
            // each other.
            Assert.Equal(new[] { "09:00", "10:30", "10:30", "14:00" }, Speakers().Select(s => s.speaker_time));
            Assert.Equal("Jordan Lee", Speakers().First().Name);
            TestApp.Tap("stackLayoutSortAToZ");
            Assert.Equal("Elena Rossi", Speakers().First().Name);
            // The lower-case "pri" matches one speaker's name, so the name search ignores case.
            TestApp.Type("searchProfileControl", "pri");
            Assert.Equal(new[] { "Priya Shah" }, Speakers().Select(s => s.Name));
            TestApp.Type("searchProfileControl", "");
            Assert.Equal(4, Speakers().Count());

            // Setting SelectedItem and then calling Settle lets the app's selection handler open
            // the speaker's page.
            TestApp.View<ListView>("aspeakerListView").SelectedItem = Speakers().Single(s => s.Name == "Elena Rossi");
            TestApp.Settle();
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQSpeakerDetails && Groups("speakerAgendaListView").Any()));
            Assert.Equal("Elena Rossi", TestApp.View<Label>("lblSpeakerName").Text);
            Assert.Contains(Views<Label>(), l => l.Text == "HR Director");
            // The speaker's own sessions are grouped by day across both days.
            Assert.Equal(new[] { "Monday-14 June", "Tuesday-15 June" }, Groups("speakerAgendaListView").Select(d => d.Key));
            Assert.Equal(new[] { "Group A Workshop: Store Leadership", "People and Culture" }, Titles("speakerAgendaListView"));

            Open("speakerAgendaListView", "People and Culture");
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaDetails && TestApp.View<Label>("lblEventTitle").Text != null));
            Assert.Equal("People and Culture", TestApp.View<Label>("lblEventTitle").Text);
            // The session details list all of its speakers after a leading space.
            Assert.Equal(" Elena Rossi, Jordan Lee", TestApp.View<Label>("lblSpeakerName").Text);
        }

        /// <summary>
        /// Before the list is bound, ItemsSource is null, and ?. with ?? turn that into an empty
        /// list so WaitFor predicates can poll without throwing.
        /// </summary>
        static List<ObservableGroupCollection<string, BQAgenda>> Groups(string list) =>
            ((IEnumerable<ObservableGroupCollection<string, BQAgenda>>)TestApp.View<ListView>(list).ItemsSource)?.ToList() ?? new List<ObservableGroupCollection<string, BQAgenda>>();

        /// <summary>
        /// Titles come in group order and then row order, so the ordered assertions check day order
        /// and the order within each day.
        /// </summary>
        static List<string> Titles(string list) => Groups(list).SelectMany(d => d).Select(s => s.title).ToList();

        /// <summary>
        /// Throws unless exactly one row across all days has the title.
        /// </summary>
        static BQAgenda Session(string title) => Groups("agendaListView").SelectMany(d => d).Single(s => s.title == title);

        // Selecting a row as a tap on it does.
        // From the menu: the agenda, the session's details, then its questions.
        static void OpenQuestions(string title)
        {
            TestApp.Menu("Agenda");
            Assert.True(TestApp.WaitFor(() => Titles("agendaListView").Contains(title)));
            Open("agendaListView", title);
            Assert.True(TestApp.WaitFor(() => TestApp.Page is BQAgendaDetails && TestApp.View<Label>("lblFooterNav").Text != null));
            // This footer text confirms the session takes questions, so the tap that follows opens
            // its Q&A page rather than the feedback page.
            Assert.Equal("VIEW Q & A", TestApp.View<Label>("lblFooterNav").Text);
            TestApp.Tap("lblFooterStack");
        }

        static void Open(string list, string title)
        {
            // Single requires the title to be unique across every group, and Settle lets the
            // navigation finish before the caller looks at the page.
            TestApp.View<ListView>(list).SelectedItem = Groups(list).SelectMany(d => d).Single(s => s.title == title);
            TestApp.Settle();
        }

        /// <summary>
        /// The feedback button is the only button in the session's row.
        /// </summary>
        static Button FeedbackButton(string title) => RowViews<Button>("agendaListView", Session(title)).Single();

        /// <summary>
        /// An unbound list gives an empty array rather than null.
        /// </summary>
        static IEnumerable<BQQnA> Questions() => (IEnumerable<BQQnA>)TestApp.View<ListView>("qnaListView").ItemsSource ?? new BQQnA[0];

        static BQQnA Question(string title) => Questions().Single(q => q.question_Title == title);

        /// <summary>
        /// The like button is the only button in the question's row.
        /// </summary>
        static Button LikeButton(string title) => RowViews<Button>("qnaListView", Question(title)).Single();

        static IEnumerable<BQSpeaker> Speakers() => (IEnumerable<BQSpeaker>)TestApp.View<ListView>("aspeakerListView").ItemsSource ?? new BQSpeaker[0];

        // The views of the list row showing item.
        static IEnumerable<T> RowViews<T>(string list, object item)
        {
            // When grouping is on, TemplatedItems counts groups and each group's cells come from
            // GetGroup; otherwise it counts rows directly.
            var view = TestApp.View<ListView>(list);
            var items = (ITemplatedItemsList<Cell>)view.TemplatedItems;
            var cells = view.IsGroupingEnabled
                ? Enumerable.Range(0, items.Count).SelectMany(g => items.GetGroup(g))
                : Enumerable.Range(0, items.Count).Select(i => items[i]);
            // BindingContext is compared as an object, so the match is by reference to the very
            // item taken from ItemsSource, and exactly one cell must match.
            return TestApp.Descendants(((ViewCell)cells.Single(c => c.BindingContext == item)).View).OfType<T>();
        }

        /// <summary>
        /// Searches every view under the current page.
        /// </summary>
        static IEnumerable<T> Views<T>() => TestApp.Descendants(TestApp.Page).OfType<T>();

        // A session of group A on a day of its own, saved as the conference's organisers do.
        static string NewSession(string title, string day) => (string)TestApp.Rest(HttpMethod.Post, "classes/Agenda", new
        {
            application_id = Constants.Parse_ConferenceID, group = "A", title, agenda_desc = "A session made for one test.", agenda_image = "",
            start_time = "09:00", end_time = "10:00", room_name = "Room C", speakersid = "", is_qna_required = "true",
            date = new { __type = "Date", iso = day + "T09:00:00.000Z" }, enddate = new { __type = "Date", iso = day + "T10:00:00.000Z" },
        })["objectId"];

        // The sample attendee's feedback on a session.
        static void DeleteFeedback(string agendaId)
        {
            // Removes only the sample attendee's feedback on the session.
            foreach (var feedback in TestApp.Find("AgendaFeedback", "AgendaId", agendaId).Where(f => (string)f["UserId"] == "user000001"))
                TestApp.Rest(HttpMethod.Delete, "classes/AgendaFeedback/" + feedback["objectId"]);
        }

        // The session with the feedback and questions left on it.
        static void DeleteSession(string agendaId)
        {
            // Feedback and questions that point at the session are deleted before the session
            // itself.
            foreach (var (type, field) in new[] { ("AgendaFeedback", "AgendaId"), ("QnADetails", "agenda_id") })
                foreach (var record in TestApp.Find(type, field, agendaId))
                    TestApp.Rest(HttpMethod.Delete, "classes/" + type + "/" + record["objectId"]);
            TestApp.Rest(HttpMethod.Delete, "classes/Agenda/" + agendaId);
        }
    }
}
