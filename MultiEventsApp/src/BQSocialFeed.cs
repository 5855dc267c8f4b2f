/*
 * Models one social feed post with its author, image and like state. Newtonsoft attributes fill it
 * from JSON, and it adds display-only fields. The constructor gives most string fields a non-null
 * starting value and creates an empty BQUser, so display code can read them before data arrives.
 * isLikeOrUnlike turns the numeric like flag into a button label and stores it in strLikeOrUnlike.
 * TimeAgo turns a UTC timestamp into a short relative-time phrase.
 */
using System;
using Newtonsoft.Json;

namespace MultiEventsApp
{
	public class BQSocialFeed
	{
        public string name { get; set; }
        public string store { get; set; }

        [JsonProperty(PropertyName = "feed_id")]
        public string feed_id { get; set; }

        [JsonProperty(PropertyName = "feed_description")]
        public string feed_description { get; set; }

        [JsonProperty(PropertyName = "feed_img")]
        public string feed_img { get; set; }

        [JsonProperty(PropertyName = "user_img")]
		public string user_img { get; set; }

        public DateTime date { get; set; }

        public string strDateTime { get; set; }

        [JsonProperty(PropertyName = "application_id")]
        public string application_id { get; set; }

        [JsonProperty(PropertyName = "feedLike_id")]
		public string feedLike_id { get; set; }

        [JsonProperty(PropertyName = "likes_count")]
		public int likes_count { get; set; }

        /// <summary>
        /// This is a number rather than a bool. In isLikeOrUnlike, 0 means not liked and any other
        /// value counts as liked.
        /// </summary>
        [JsonProperty(PropertyName = "isCurrentUserLiked")]
		public int isCurrentUserLiked { get; set; }

        public BQUser user { get; set; }

        public byte[] imageByte;

        public string userName { get; set; }

        public string userStore { get; set; }

        public string strLikeOrUnlike { get; set; }

        public BQSocialFeed()
		{
            application_id = "";
            strDateTime = "";
			feed_description = "";
			feed_img = "";
			feed_id = "";
			likes_count = 0;
			isCurrentUserLiked = 0;
            // Matches what isLikeOrUnlike returns for the zero like flag set just above.
            strLikeOrUnlike = "LIKE";
            user_img = "";
            feedLike_id = "";
            user_img = "";
            imageByte = null;
            user = new BQUser();
        }

        public string isLikeOrUnlike()
        {
            if (isCurrentUserLiked == 0)
            {
                strLikeOrUnlike = "LIKE";
            }
            else {
                strLikeOrUnlike = "UNLIKE";
            }
            return strLikeOrUnlike;
        }

        /// <summary>
        /// Treats utcTime as UTC and shifts it by the local base offset plus one hour while daylight
        /// saving is active now, not at utcTime.
        /// </summary>
        public string TimeAgo(DateTime utcTime)
        {
            var localZone = TimeZoneInfo.Local;
            DateTime localTime = utcTime.Add((localZone.BaseUtcOffset.Add(TimeSpan.FromHours(
                localZone.IsDaylightSavingTime(DateTime.Now) ? 1 : 0))));

            TimeSpan ts = DateTime.Now - localTime;

            // Larger units round up on any remainder. For example, 400 days is 400/365 = 1
            // remainder 35, which gives "2 years ago".
            if (ts.Days > 365)
            {
                int years = (ts.Days / 365);
                if (ts.Days % 365 != 0)
                    years += 1;
                return string.Format("{0} {1} ago", years, (years == 1) ? "year" : "years");
            }
            // Exactly 365 days falls through to this branch: 365/30 = 12 remainder 5, which gives
            // "13 months ago". A span of 30 days or fewer goes on to the day count.
            if (ts.Days > 30)
            {
                int months = (ts.Days / 30);
                if (ts.Days % 30 != 0)
                    months += 1;
                return string.Format("{0} {1} ago", months, (months == 1) ? "month" : "months");
            }
            if (ts.Days > 0)
                return string.Format("{0} {1} ago", ts.Days, (ts.Days == 1) ? "day" : "days");
            if (ts.Hours > 0)
                return string.Format("{0} {1} ago", ts.Hours, (ts.Hours == 1) ? "hr" : "hrs");
            if (ts.Minutes > 0)
                return string.Format("{0} {1} ago", ts.Minutes, (ts.Minutes == 1) ? "min" : "mins");
            if (ts.Seconds > 5)
                return string.Format("{0} secs ago", ts.Seconds);
            // A utcTime in the future gives a negative span whose Seconds is at most 5, so it also
            // reads "just now".
            if (ts.Seconds <= 5)
                return "just now";
            return string.Empty;
        }
	}
}
