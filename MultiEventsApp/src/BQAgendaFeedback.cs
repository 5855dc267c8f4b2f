/*
 * Collects a star rating and optional text for a session and submits them through the API manager.
 * Tapping a star sets btnIndex, which submitFeedback requires to be nonzero. On success the page
 * pops, and when it was opened from the session details it also removes that page from the stack.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MultiEventsApp
{
    public partial class BQAgendaFeedback : BQParentPage
    {
        string agenda_Id = "";
        string pageType = "";
        /// <summary>
        /// Rating taken from the last tapped star's ClassId. It stays 0 until a star is tapped,
        /// which submitFeedback treats as no rating.
        /// </summary>
        int btnIndex;

        public BQAgendaFeedback(string agendaId, string page_type)
        {
            InitializeComponent();

            var backTapArrow = new TapGestureRecognizer();
            backTapArrow.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(backTapArrow);
            agenda_Id = agendaId;
            pageType = page_type;
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            string filledStarImage = "star_filled.png";
            string outlineStarImage = "star_outline.png";
            Image img = (Image)sender;
            btnIndex = Convert.ToInt32(img.ClassId);
            // Each star is filled when its own ClassId is at most the tapped one, so tapping the
            // star with ClassId 3 fills the stars numbered 1 to 3 and outlines 4 and 5.
            if (Convert.ToInt32(ratingButton1.ClassId) <= btnIndex)
            {
                ratingButton1.Source = filledStarImage;
            }
            else
            {
                ratingButton1.Source = outlineStarImage;
            }


            if (Convert.ToInt32(ratingButton2.ClassId) <= btnIndex)
            {
                ratingButton2.Source = filledStarImage;
            }
            else
            {
                ratingButton2.Source = outlineStarImage;
            }


            if (Convert.ToInt32(ratingButton3.ClassId) <= btnIndex)
            {
                ratingButton3.Source = filledStarImage;
            }
            else
            {
                ratingButton3.Source = outlineStarImage;
            }


            if (Convert.ToInt32(ratingButton4.ClassId) <= btnIndex)
            {
                ratingButton4.Source = filledStarImage;
            }
            else
            {
                ratingButton4.Source = outlineStarImage;
            }


            if (Convert.ToInt32(ratingButton5.ClassId) <= btnIndex)
            {
                ratingButton5.Source = filledStarImage;
            }
            else
            {
                ratingButton5.Source = outlineStarImage;
            }
        }

        public async void submitFeedback(object sender, EventArgs e)
        {
            // Disabling cancel during the submission makes cancelFeedback ignore taps while the
            // save is pending; both the early return and the end of the method re-enable it.
            btnCanel.IsEnabled = false;

            if (btnIndex == 0)
            {
                DisplayAlert("", "Please add feedback rating.", "OK");
                btnCanel.IsEnabled = true;
                return;
            }
            else
            {
                var feedbackObj = new BQFeedbackAgenda();

                string feedbackText = txtFeedback.Text;

                // A null user id or null text is sent as an empty string.
                feedbackObj.UserId = Common.newUser.ID ?? "";
                feedbackObj.AgendaId = agenda_Id;
                feedbackObj.application_id = Constants.Parse_ConferenceID;
                feedbackObj.FeedbackText = feedbackText ?? "";
                feedbackObj.Rating = btnIndex;

                string responseString = await App.ParseApiManagerObject.SaveAgendaFeedbackAsync(feedbackObj);

                if (responseString.Equals("Success"))
                {

                    if (pageType == "agendaDetails")
                    {
                        // Count - 2 is the page beneath this one. From agenda details the stack
                        // ends with details then feedback, so removing details and popping returns
                        // to the page before the session.
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.PopAsync();
                    }
                    else
                    {
                        Navigation.PopAsync();
                    }
                }
                else
                {
                    DisplayAlert("Error", "Please try again.", "OK");
                }
            }
            btnCanel.IsEnabled = true;
        }

        public void cancelFeedback(object sender, EventArgs e)
        {
            if (((Button)sender).IsEnabled)
                Navigation.PopAsync();
        }

        public void onFeedbackTextChanged(object sender, EventArgs e)
        {
            var s = txtFeedback.Text;

            // Past 300 characters only the last character is removed, so text longer than 301
            // characters is shortened by just one per call.
            if (s.Length > 300)
            {
                s = s.Remove(s.Length - 1); // Remove Last character 
                txtFeedback.Text = s; //Set the Old value  
            }
        }
    }
}
