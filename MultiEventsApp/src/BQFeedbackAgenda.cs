/*
 * Request body for saving session feedback, filled in by BQAgendaFeedback.submitFeedback and
 * serialized with the JSON names given on each property.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQFeedbackAgenda
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "AgendaId")]
        public string AgendaId { get; set; }

        [JsonProperty(PropertyName = "application_id")]
        public string application_id { get; set; }

        [JsonProperty(PropertyName = "FeedbackText")]
        public string FeedbackText { get; set; }

        [JsonProperty(PropertyName = "Rating")]
        public int Rating { get; set; }

        /// <summary>
        /// Fields start as empty strings and zero so that unset values serialize as "" and 0 rather
        /// than null.
        /// </summary>
        public BQFeedbackAgenda()
        {
            ID = "";
            UserId = "";
            AgendaId = "";
            application_id = "";
            FeedbackText = "";
            Rating = 0;
        }
    }
}
