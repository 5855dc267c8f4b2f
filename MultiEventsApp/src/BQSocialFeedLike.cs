/*
 * Models one like record for a social feed post, holding counts, ids and an integer liked flag;
 * the constructor sets every string to empty and both integers to zero, so no field starts null.
 */
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQSocialFeedLike
    {
        [JsonProperty(PropertyName = "likes_count")]
        public int likes_count { get; set; }

        public string feed_id { get; set; }

        public string user_id { get; set; }

        public int isCurrentUserLiked { get; set; }

        public string feedLike_id { get; set; }

        [JsonProperty(PropertyName = "application_id")]
        public string application_id { get; set; }


        public BQSocialFeedLike()
        {
            likes_count = 0;
            feed_id = "";
            user_id = "";
            feedLike_id = "";
            application_id = "";
            isCurrentUserLiked = 0;
        }


    }
}
