using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace MultiEventsApp
{
    public partial class BQAboutPage : BQParentPage
    {
        public BQAboutPage()
        {
            InitializeComponent();
            // Fire-and-forget: the text and floor plans are filled in when the requests return.
            getAboutDetails();
        }

        public void MenuClicked(object sender, EventArgs e)
        {
            Common.menuPage.IsPresented = true;
        }

        /// <summary>
        /// Shows the conference text, then each floor plan's name and image.
        /// </summary>
        public async void getAboutDetails()
        {
            BQAbout about = await App.ParseApiManagerObject.GetAboutConferenceAsync(Constants.Parse_ConferenceID);
            lblAboutContent.Text = about.about_content;

            List<BQAbout> floorPlans = await App.ParseApiManagerObject.GetAboutFloorPlanAsync(Constants.Parse_ConferenceID);
            for (var i = 0; i < floorPlans.Count; i++)
            {
                floorPlanStack.Children.Add(new Label() { Text = floorPlans[i].floor_name });
                floorPlanStack.Children.Add(new Image() { Source = floorPlans[i].floor_img });
            }
        }
    }
}
