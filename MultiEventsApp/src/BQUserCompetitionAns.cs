/*
 * Records one user's selected answer to a competition question, along with the application and
 * object IDs, under the JSON names set by each attribute.
 */
namespace MultiEventsApp
{
    using Newtonsoft.Json;

    public class BQUserCompetitionAns
    {
        [JsonProperty(PropertyName = "objectId")]
        public string objectId { get; set; }

        /// <summary>
        /// The JSON key must keep this exact spelling for the value to map.
        /// </summary>
        [JsonProperty(PropertyName = "answerSeleted")]
        public string answerSelected { get; set; }

        [JsonProperty(PropertyName = "application_id")]
        public string applicationId { get; set; }

        [JsonProperty(PropertyName = "competition_questionId")]
        public string CompetionsQestionId { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string userId { get; set; }
    }
}
