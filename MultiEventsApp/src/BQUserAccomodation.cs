/*
 * Holds a user's accommodation record as mapped by Json.NET from snake_case keys such as
 * address_line_1; the registration page reads its name, address lines and post code.
 */
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQUserAccomodation
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserID { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "address_line_1")]
        public string AddressLine1 { get; set; }

        [JsonProperty(PropertyName = "address_line_2")]
        public string AddressLine2 { get; set; }

        [JsonProperty(PropertyName = "address_line_3")]
        public string AddressLine3 { get; set; }

        [JsonProperty(PropertyName = "post_code")]
        public string PostCode { get; set; }

        [JsonProperty(PropertyName = "group")]
        public string group { get; set; }

        /// <summary>
        /// Every string starts empty and group starts as "All", so a record built without data, as
        /// the registration page does when no accommodation is returned, has no null fields.
        /// </summary>
        public BQUserAccomodation()
        {
            ID = "";
            UserID = "";
            Name = "";
            AddressLine1 = "";
            AddressLine2 = "";
            AddressLine3 = "";
            PostCode = "";
            group = "All";
        }
    }
}
