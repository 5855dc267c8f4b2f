/*
 * One speaker record mapped from JSON. speakerId and speaker_time have no JsonProperty, so they
 * are read and written under their own names.
 */
using System.Net.Http;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQSpeaker 
    {
        
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "biography")]
        public string biography { get; set; }
        [JsonProperty(PropertyName = "company_name")]
        public string company_name { get; set; }
        /// <summary>
        /// isKeynote is a string, so any check has to compare its text rather than test a bool.
        /// </summary>
        [JsonProperty(PropertyName = "isKeynote")]
        public string isKeynote { get; set; }
        [JsonProperty(PropertyName = "job_title")]
        public string job_title { get; set; }
        [JsonProperty(PropertyName = "speaker_photo")]
        public string speaker_photo { get; set; }
        public string speakerId { get; set; }
        public string speaker_time { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string type { get; set; }
    }
}
