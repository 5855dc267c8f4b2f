using System;

namespace MultiEventsApp
{
    /// <summary>
    /// The conference record: its name, dates (as display strings and as local times), colours,
    /// menu names and analytics ids.
    /// </summary>
    public class BQConferenceDetails
    {
        public string EventName { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public bool IsPhotoStyleRound { get; set; }

        public string PrimaryColor { get; set; }

        public string SecondaryColor { get; set; }

        public string MenuName { get; set; }

        public string Menu_Name { get; set; }

        public bool IsFavourites { get; set; }

        public string FlurryIDAndroid { get; set; }

        public string FlurryIDiOS { get; set; }

        public string GoogleAnalyticsWeb { get; set; }
    }
}
