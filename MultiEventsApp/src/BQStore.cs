/*
 * Holds one store record as deserialized by Json.NET, each JsonProperty naming the JSON key its
 * string maps to; the static Common.stores list holds records of this type.
 */
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQStore
    {
        [JsonProperty(PropertyName = "NewStoreCode")]
        public string NewStoreCode { get; set; }

        [JsonProperty(PropertyName = "OldStoreCode")]
        public string OldStoreCode { get; set; }

        [JsonProperty(PropertyName = "StoreName")]
        public string StoreName { get; set; }

        [JsonProperty(PropertyName = "Format")]
        public string Format { get; set; }

        [JsonProperty(PropertyName = "Region")]
        public string Region { get; set; }

        [JsonProperty(PropertyName = "Division")]
        public string Division { get; set; }
    }
}
