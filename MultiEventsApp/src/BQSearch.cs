/*
 * One person record that the search page matches on fullName and emailId.
 */
using System.Net.Http;
using Newtonsoft.Json;

namespace MultiEventsApp
{    
    public class BQSearch
    {
        [JsonProperty(PropertyName = "fullName")]
        public string fullName { get; set; }
        [JsonProperty(PropertyName = "emailId")]
        public string emailId { get; set; }
        /// <summary>
        /// Not kept as loaded: each search overwrites it with the record's position in that result
        /// list, and the share handler uses that position as an index.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int id { get; set; }
        [JsonProperty(PropertyName = "searchUserId")]
        public string searchUserId { get; set; }
        [JsonProperty(PropertyName = "imageUrl")]
        public string imageUrl { get; set; }
    }
}
