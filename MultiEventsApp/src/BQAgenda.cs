/*
 * Holds one agenda entry as read from and written to JSON by Newtonsoft.Json, with a nested
 * BQSpeakerList for its speakers. The constructor sets defaults, and a deserialized object keeps
 * them for any key the JSON lacks.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    /// <summary>
    /// Properties without JsonProperty (shortDate, agendaId, speakerList, speaker_names) are read
    /// and written under their own names. The JSON "date" is startDate; the DateTime date is not
    /// serialized.
    /// </summary>
    public class BQAgenda 
    {
        [JsonProperty(PropertyName = "agenda_desc")]
        public string agendaDec { get; set;}
        [JsonProperty(PropertyName = "agenda_image")]
        public string agendaImageUrl { get; set;}
        [JsonProperty(PropertyName = "date")]
        public string startDate { get; set;}
        public string shortDate { get; set;}
        [JsonProperty(PropertyName = "enddate")]
        public string endDate { get; set;}
        [JsonProperty(PropertyName = "start_time")]
        public string startTime { get; set;}
        [JsonProperty(PropertyName = "end_time")]
        public string endTime { get; set;}
        [JsonIgnore]
        public DateTime date { get; set;}
        public string agendaId { get; set;}
        [JsonProperty(PropertyName = "room_name")]
        public string room_name { get; set;}
        public BQSpeakerList speakerList { get; set;}
        public string speaker_names { get; set; }
        [JsonProperty(PropertyName = "speakersid")]
        public string speakersid { get; set;}
        [JsonProperty(PropertyName = "title")]
        public string title { get; set;}

        /// <summary>
        /// Both flags are strings rather than bools, so any check has to compare their text, for
        /// example against the default "true".
        /// </summary>
        [JsonProperty(PropertyName = "feedbackFlag")]
        public string feedbackFlag { get; set; }

        [JsonProperty(PropertyName = "isQnaRequire")]
        public string isQnaRequire { get; set; }

        public BQAgenda()
        {
            // A non-null speaker list lets callers Add speakers at once without a null check.
            // speaker_names starts as an empty string rather than null, so string operations on it
            // need no null guard.
            speakerList = new BQSpeakerList();
            feedbackFlag = "true";
            isQnaRequire = "true";
            speaker_names = "";
        }
    }
}
