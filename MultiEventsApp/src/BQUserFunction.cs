/*
 * Holds a user's job and store details as mapped by Json.NET. Some C# names differ from their
 * keys: function reads usr_function and userName reads usr_name.
 */
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQUserFunction
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserID { get; set; }

        [JsonProperty(PropertyName = "business_area")]
        public string BusinessArea { get; set; }

        [JsonProperty(PropertyName = "job_role")]
        public string JobRole { get; set; }

        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }

        [JsonProperty(PropertyName = "division")]
        public string Division { get; set; }

        [JsonProperty(PropertyName = "store_number")]
        public string StoreNumber { get; set; }

        [JsonProperty(PropertyName = "usr_function")]
        public string function { get; set; }

        [JsonProperty(PropertyName = "usr_name")]
        public string userName { get; set; }

        /// <summary>
        /// Every string starts empty, so a record built in code before any JSON is applied has no
        /// null fields to guard against.
        /// </summary>
        public BQUserFunction()
        {
            ID = "";
            UserID = "";
            BusinessArea = "";
            JobRole = "";
            Region = "";
            Division = "";
            StoreNumber = "";
            function = "";
            userName = "";
        }
    }
}
