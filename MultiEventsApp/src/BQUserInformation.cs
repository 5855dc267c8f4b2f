/*
 * Holds a user's personal registration details, mapped by Json.NET from snake_case keys: dietary
 * needs, an emergency contact, an employee number, an about-me text, three leadership qualities
 * and three flags.
 */
using System;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQUserInformation
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserID { get; set; }

        /// <summary>
        /// Keys are matched exactly as written, including dietry_requirements and
        /// emegency_contact_number; changing their spelling here would stop those values binding to
        /// incoming or outgoing JSON.
        /// </summary>
        [JsonProperty(PropertyName = "dietry_requirements")]
        public string DietryRequirements { get; set; }

        [JsonProperty(PropertyName = "emergency_contact_name")]
        public string EmergencyContactName { get; set; }

        [JsonProperty(PropertyName = "emegency_contact_number")]
        public string EmergencyContactNumber { get; set; }

        /// <summary>
        /// The three flags start false in the constructor, and a JSON object without one of these
        /// keys leaves it false.
        /// </summary>
        [JsonProperty(PropertyName = "isnew")]
        public Boolean IsNew { get; set; }

        [JsonProperty(PropertyName = "isrecently_promoted")]
        public Boolean IsRecentlyPromoted { get; set; }

        [JsonProperty(PropertyName = "terms_and_conditions")]
        public Boolean TermsAndConditions { get; set; }

        [JsonProperty(PropertyName = "employee_number")]
        public string EmployeeNumber { get; set; }

        [JsonProperty(PropertyName = "about_me")]
        public string aboutMe { get; set; }

        [JsonProperty(PropertyName = "leadership_quality1")]
        public string leadershipQuality1 { get; set; }

        [JsonProperty(PropertyName = "leadership_quality2")]
        public string leadershipQuality2 { get; set; }

        [JsonProperty(PropertyName = "leadership_quality3")]
        public string leadershipQuality3 { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so a record created in code can be shown or sent
        /// before any field is filled in.
        /// </summary>
        public BQUserInformation()
        {
            ID = "";
            UserID = "";
            DietryRequirements = "";
            EmergencyContactName = "";
            EmergencyContactNumber = "";
            IsNew = false;
            IsRecentlyPromoted = false;
            TermsAndConditions = false;
            EmployeeNumber = "";
            aboutMe = "";
            leadershipQuality1 = "";
            leadershipQuality2 = "";
            leadershipQuality3 = "";
        }
    }
}
