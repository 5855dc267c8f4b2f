/*
 * Carries one scanned URL with the application and user it belongs to, mapped to snake_case JSON
 * names through Newtonsoft.Json.
 */
namespace MultiEventsApp
{
    using Newtonsoft.Json;
    public class BQScannedUrl
    {

        [JsonProperty(PropertyName = "application_id")]
        public string applicationId { get; set; }

        [JsonProperty(PropertyName = "scan_url")]
        public string scanUrl { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string userId { get; set; }
    }


}
