/*
 * Shows one agenda session. The constructor stores the session passed in, then GetAgendaDocument
 * fetches its documents asynchronously and only after that calls UpdateDetailView, which fills the
 * labels and builds the speaker grid and the document list in code. The footer becomes either a
 * feedback link for finished sessions or a Q&A link. Its tap handler reads agendaId, which
 * GetAgendaDocument sets before its first await. Speaker labels and document buttons carry a key
 * in ClassId that their tap handlers use to find the matching speaker or document again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MultiEventsApp
{
    public partial class BQAgendaDetails : BQParentPage
    {
        /// <summary>
        /// Replaced by the session's own speaker list in UpdateDetailView, and onSpeakerSelected
        /// searches it, so speaker taps resolve only after that method has run.
        /// </summary>
        List < BQSpeaker > speaker = new List<BQSpeaker>();
        /// <summary>
        /// Null until the fetch in GetAgendaDocument completes; the email and download handlers
        /// index into it with the position stored in each button's ClassId.
        /// </summary>
        BQAgendaDocumentList documentList;
        BQAgenda agendaDetails;
        /// <summary>
        /// Empty until GetAgendaDocument copies it from agendaDetails; both footer destinations
        /// receive it.
        /// </summary>
        string agendaId = "";

        void HandleEventHandler(object sender, EventArgs e)
        {

        }

        public BQAgendaDetails(BQAgenda agendaData)
        {
            InitializeComponent();

            var backTapArrow = new TapGestureRecognizer();
            backTapArrow.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(backTapArrow);


            var tapGestureRecognizerFooter = new TapGestureRecognizer();
            tapGestureRecognizerFooter.Tapped += async (sender, e) => {

                // The stack is disabled for finished sessions whose feedbackFlag is "false", so
                // taps on it then do nothing.
                if (((StackLayout)sender).IsEnabled)
                {
                    // The footer label's own text, set in UpdateDetailView, picks the destination:
                    // any text other than the feedback one opens Q&A.
                    if (lblFooterNav.Text.Equals("LEAVE FEEDBACK"))
                    {
                        // Passing "agendaDetails" as the page type tells the feedback page to
                        // remove this details page from the stack after a successful save.
                        await Navigation.PushAsync(new BQAgendaFeedback(agendaId, "agendaDetails"));
                    }
                    else
                    {
                        await Navigation.PushAsync(new BQQuestionAnswer(agendaId));
                    }
                }
            };

            lblFooterStack.GestureRecognizers.Add(tapGestureRecognizerFooter);

            // Must be assigned before GetAgendaDocument, which reads agendaDetails.agendaId at
            // once.
            agendaDetails = agendaData;
            GetAgendaDocument();
        }

        /// <summary>
        /// This is async void, so the constructor does not wait: the page can appear before the
        /// documents arrive. UpdateDetailView runs only after the await, which is why all detail
        /// fields are filled there and not in the constructor.
        /// </summary>
        public async void GetAgendaDocument()
        {
            agendaId = agendaDetails.agendaId;
            documentList = await App.ParseApiManagerObject.GetAgendaDocumentAsync(agendaId);
            UpdateDetailView();
        }

        public void UpdateDetailView()
        {

            // The session counts as finished once the current time is later than endDate. For
            // example, with endDate at 10:00 and now at 10:05, Compare returns a positive number
            // and the finished branch runs. DateTime.Parse throws FormatException if endDate
            // cannot be read as a date.
            DateTime ldt = DateTime.Now.ToLocalTime();
            DateTime endDate = DateTime.Parse(agendaDetails.endDate);
            int result = DateTime.Compare(ldt, endDate);
            lblEventTitle.Text = agendaDetails.title;

            if (result > 0)
            {
                /* Event Finished */
                lblAgendaTime.Text = "Finished";
                lblFooterNav.Text = "LEAVE FEEDBACK";
                // feedbackFlag is compared as text, so only the exact string "false" disables the
                // footer, which is dimmed to show that.
                if (agendaDetails.feedbackFlag == "false")
                {
                    lblFooterStack.IsEnabled = false;
                    lblFooterNav.Opacity = 0.3;
                }
            }
            else
            {
                lblAgendaTime.Text = agendaDetails.startTime;
                // Likewise only the exact string "true" shows the Q&A link; any other value hides
                // the footer.
                if (agendaDetails.isQnaRequire == "true")
                {
                    lblFooterNav.Text = "VIEW Q & A";
                    lblFooterStack.IsVisible = true;
                }
                else
                {
                    lblFooterStack.IsVisible = false;
                    lblFooterNav.IsVisible = false;
                }
            }

            lblSessionDescription.Text = agendaDetails.agendaDec;
            lblLocation.Text = agendaDetails.room_name;

            /* Speaker Information */

            speaker = agendaDetails.speakerList.speakerList;
            // Starts with a space, and every name but the last is followed by ", ", so three
            // speakers A, B and C give " A, B, C".
            string speakerName = " ";
            int speakerIndex = 0;

            if (speaker.Count > 0)
            {
                for (var i = 0; i < speaker.Count; i++)
                {
                    if (i + 1 == speaker.Count)
                    {
                        speakerName += speaker[i].Name;
                    }
                    else
                    {
                        speakerName = speakerName + speaker[i].Name + ", ";
                    }

                    // Places two speakers per grid row, and speakerIndex advances across rows
                    // independently of i. With three speakers, row 0 gets speakers 0 and 1, row 1
                    // gets speaker 2 in column 0, and every later pass skips because speakerIndex
                    // has reached the count.
                    for (var j = 0; j <= 1; j++)
                    {
                        if (speakerIndex >= speaker.Count)
                        {
                            continue;
                        }

                        Label lblSpeakerInfo = new Label();
                        FormattedString value = new FormattedString();
                        value.Spans.Add(new Span()
                        {
                            Text = speaker[speakerIndex].Name + Environment.NewLine,
                            Font = Font.SystemFontOfSize(16),
                            FontAttributes = FontAttributes.Bold,
                            ForegroundColor = Color.FromHex("#3c3c3c")
                        });
                        value.Spans.Add(new Span()
                        {
                            Text = speaker[speakerIndex].job_title,
                            Font = Font.SystemFontOfSize(14),
                            ForegroundColor = Color.FromHex("#3c3c3c")
                        });
                        lblSpeakerInfo.FormattedText = value;
                        // ClassId is bound to this speaker's speakerId; onSpeakerSelected matches
                        // the tapped label's ClassId against the speaker list.
                        lblSpeakerInfo.SetBinding(Label.ClassIdProperty, new Binding(
                                           "speakerId", BindingMode.Default, null, null, null, speaker[speakerIndex]));

                        var tapCodeGesture = new TapGestureRecognizer();
                        tapCodeGesture.Tapped += (s, e) =>
                        {
                            onSpeakerSelected(s, e);
                        };
                        lblSpeakerInfo.GestureRecognizers.Add(tapCodeGesture);
                        // Children are added without clearing the grid first, so each call to this
                        // method appends another set of labels.
                        speakerGrid.Children.Add(lblSpeakerInfo, j, i);

                        speakerIndex++;
                    }
                }
                lblSpeakerName.Text = speakerName;
            }
            else
            {
                // With an empty speaker list the grid shows a placeholder, and the name label gets
                // only the initial space.
                Label lblSpeakerInfo = new Label()
                {
                    Text = "No speakers.",
                    Font = Font.SystemFontOfSize(16),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#3c3c3c")
                };
                speakerGrid.Children.Add(lblSpeakerInfo, 0, 0);
                lblSpeakerName.Text = speakerName;
            }

            
            // Rows are appended to documentStackLayout without clearing it, so each call adds
            // another full set.
            if (documentList.documentList.Count > 0)
            {
                for (var i = 0; i < documentList.documentList.Count; i++)
                {

                StackLayout documentListLayout = new StackLayout()
                {
                Orientation = StackOrientation.Vertical,
                       Spacing = 3
                       };
                        documentListLayout.Padding = new Thickness(20, 0, 0, 0);

                        Label documnetName = new Label()
                {
                        Text = documentList.documentList[i].document_name,
                        Font = Font.SystemFontOfSize(16),
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.FromHex("#3c3c3c")
                        };

                        Label documentDescription = new Label()
                {
                        Text = documentList.documentList[i].document_description,
                    Font = Font.SystemFontOfSize(14),
                    TextColor = Color.FromHex("#3c3c3c")
                        };

                        StackLayout layoutDocumentAction = new StackLayout()
                {
                        Orientation = StackOrientation.Horizontal
                        };


                        // Both buttons store the document's position i as text in ClassId;
                        // sendDocEmail and downloadDoc convert it back to index documentList.
                        Button emailButton = new Button()
                {
                        Text = "EMAIL",
                        ClassId = i.ToString()
                        };
                emailButton.SetDynamicResource(VisualElement.StyleProperty, "greyButtonStyleForAgenda");
                emailButton.Clicked += sendDocEmail;


                Button downloadButton = new Button()
                {
                    Text = "DOWNLOAD",
                    ClassId = i.ToString()
                };
                downloadButton.SetDynamicResource(VisualElement.StyleProperty, "orangeButtonStyleForAgenda");
                downloadButton.Clicked += downloadDoc;


                StackLayout layoutSeparator = new StackLayout()
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("#3c3c3c"),
                    };

                    layoutDocumentAction.Children.Add(emailButton);
                    layoutDocumentAction.Children.Add(downloadButton);

                    documentListLayout.Children.Add(documnetName);
                    documentListLayout.Children.Add(documentDescription);
                    documentListLayout.Children.Add(layoutDocumentAction);

                    documentStackLayout.Children.Add(documentListLayout);
                    documentStackLayout.Children.Add(layoutSeparator);
                }
            }
            else
            {
                // With no documents, the header and the list are hidden rather than left empty.
                documentHeader.IsVisible = false;
                documentStackLayout.IsVisible = false;
            }
        }

        private async void sendDocEmail(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(((Button)sender).ClassId);
            string docUrl = documentList.documentList[index].document_url;
            string eventTitle = lblEventTitle.Text;
            string userMail = Common.newUser.Email;
            string userName = Common.newUser.Name;


            var httpRes = (System.Net.Http.HttpResponseMessage)await Helpers.RestApi.EmailFileDetails(userMail, userName, docUrl, eventTitle);
            // StatusCode.ToString() is "OK" only for HTTP 200; any other status, including other
            // 2xx codes, shows the error alert.
            if (httpRes.StatusCode.ToString() == "OK")
            {
                DisplayAlert("", "Mail sent with content details.", "OK");
            }
            else
            {
                DisplayAlert("Error", "Please try again.", "OK");
            }

        }

        public void downloadDoc(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(((Button)sender).ClassId);
            // Hands the document URL to the platform to open outside the app; new Uri throws if
            // the stored URL is not absolute.
            Device.OpenUri(new Uri(documentList.documentList[index].document_url));
        }

        public void onSpeakerSelected(object sender, EventArgs e)
        {
            /* Speaker On Tap */

            foreach (BQSpeaker selectedSpeaker in speaker.Where(t => t.speakerId.Equals(((Label)sender).ClassId)))
            {
                // Pushes a details page for every speaker whose speakerId equals the tapped
                // label's ClassId, so duplicate ids would push several pages.
                Navigation.PushAsync(new BQSpeakerDetails(selectedSpeaker));
            };
        }
    }
}
