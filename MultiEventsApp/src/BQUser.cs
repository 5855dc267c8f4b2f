/*
 * Holds a user account record exchanged as JSON: JsonProperty maps most properties to camel-case
 * keys, while EmployeeNumber, ForgotEmailAddress and the three nested objects are serialized by
 * Newtonsoft under their member names. The login page sets only UserName and Password on it.
 */
using Newtonsoft.Json;
namespace MultiEventsApp
{
	public class BQUser
	{

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "jobtitle")]
        public string JobTitle { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "company")]
        public string Company { get; set; }

        [JsonProperty(PropertyName = "applicationId")]
        public string ApplicationID { get; set; }

        [JsonProperty(PropertyName = "userPortraitUrl")]
        public string userPortraitUrl { get; set; }

        public string EmployeeNumber { get; set; }

        public string ForgotEmailAddress { get; set; }

        public BQUserAccomodation userAccomodation { get; set; }
        public BQUserFunction userFunction { get; set; }
        public BQUserInformation userInformation { get; set; }


        //Constructor
		public BQUser(){

            ID = "";
			Name="";
			LastName="";
			UserName="";
			JobTitle="";
			Password="";
			Email="";
			Company="";
			ApplicationID="";
            userPortraitUrl = "";
            EmployeeNumber = "";
            ForgotEmailAddress = "";
            
            userAccomodation = new BQUserAccomodation();
            userFunction = new BQUserFunction();
            userInformation = new BQUserInformation();

		}

	}
}
