/*
 * Holds app-wide settings and text as public static string fields. These cover backend and mail
 * configuration, per-platform app IDs, analytics event names, image file names, user-facing alert
 * messages and font names. None of the fields is readonly or const, so any code can reassign one
 * at run time and every later reader sees the new value. Pages such as the third registration step
 * read the checkbox images, the mandatory-field and terms alerts, and their analytics name from
 * here.
 */
using Xamarin.Forms;

namespace MultiEventsApp {
	public static class Constants{
		public static string Username = "";

		public static string Password  = "";

		/// <summary>
		/// Backend application identity and keys. ServerURL below is the endpoint base and ends
		/// with a slash.
		/// </summary>
		public static string Parse_ApplicationId = "YOUR_PARSE_APPLICATION_ID";

		public static string Parse_DotNetKey = "YOUR_PARSE_DOTNET_KEY";

		public static string Parse_MasterKey = "YOUR_PARSE_MASTER_KEY";

		public static string Parse_ServerURL = "http://parse.example/parse/";

		public static string Parse_RestKey = "YOUR_PARSE_REST_KEY";

		/// <summary>
		/// Fixed record identifiers for the conference and the competition, kept as opaque strings.
		/// </summary>
		public static string Parse_ConferenceID = "64KxNe1vjC";

		public static string Parse_CompetationID = "xIWZpSE1h1";

		public static string ApplicationURL = "http://conference.example";

		/// <summary>
		/// Mail settings: the key, the API base URL, and the sender address and display name.
		/// </summary>
		public static string Mandrill_Key = "YOUR_MANDRILL_KEY";

		public static string Mandrill_ApiUrl = "https://mandrillapp.com/api/1.0";

		public static string Mandrill_FromEmail = "events@mailer.example";

		public static string Mandrill_FromEmailName = "Event Organiser";

		/// <summary>
		/// One app ID per platform, so each platform's code can pick its own.
		/// </summary>
		public static string Hockey_AndroidAppId = "YOUR_HOCKEY_ANDROID_APP_ID";

		public static string Hockey_iOSAppId = "YOUR_HOCKEY_IOS_APP_ID";

		public static string Hockey_WinPhoneAppId = "YOUR_HOCKEY_WINPHONE_APP_ID";

		// Custom Event Name for Analytics 
		public static string CustomEvent_HomeScreen	= "Home Screen";
		/// <summary>
		/// Event names passed to analytics tracking. Changing a string changes the name recorded
		/// from then on.
		/// </summary>
		public static string CustomEvent_ForgotPasswordScreen	= "Forgot Password Screen";
		public static string CustomEvent_ForgotPasswordRequestScreen	= "Forgot Password Request Screen";
		public static string CustomEvent_FirstTimeScreen	= "First Time Screen";
		public static string CustomEvent_LoginScreen	= "Login Screen";
		public static string CustomEvent_NewPasswordScreen	= "New Password Screen";
		public static string CustomEvent_RegistrationStep1Screen	= "Registration 1 Screen";
		public static string CustomEvent_RegistrationStep2Screen	= "Registration 2 Screen";
		/// <summary>
		/// Sent from BQRegistrationStepThree's constructor, once each time that page is created.
		/// </summary>
		public static string CustomEvent_RegistrationStep3Screen	= "Registration 3 Screen";
		public static string CustomEvent_RegistrationSuccessfulScreen	= "Registration Successful Screen";
		public static string CustomEvent_TnCScreen	= "Terms & Conditions Screen";

		// Strore Navigation image used on all Screen
		public static string NAV_IMAGE 	= "navigationimage";

		/// <summary>
		/// Checkbox images: the step-three page shows UNCHECK_IMAGE on load and CHECK_IMAGE while
		/// the matching flag is true.
		/// </summary>
		public static string CHECK_IMAGE = "tick.png";
		public static string UNCHECK_IMAGE = "untick.png";
		public static string LEFT_ARROW_IMAGE = "left_arrow.png";
		public static string DOWN_ARROW_IMAGE = "down_arrow.png";

		// Alert Message Title
		public static string ALERT_MESSAGE_TITLE = "Alert";

		// Registration - Step 1 Alert Message
		public static string	ALERT_MESSAGE_INVALID_EMAIL		= "Please enter a valid email address.";
		/// <summary>
		/// Shown by the first registration step. This text only describes the domain rule; it does
		/// not enforce it.
		/// </summary>
		public static string	ALERT_MESSAGE_ALLOWED_DOMAIN	= "Only @company.example or @group.example email domains allowed.";
		public static string	ALERT_MESSAGE_EMAIL 			= "Please enter your email address.";
		public static string	ALERT_MESSAGE_CONFIRM_EMAIL		= "Please confirm your email address.";
		public static string	ALERT_MESSAGE_NOT_MATCH_CONFIRM_EMAIL	= "Email address doesn't match.";
		public static string	ALERT_MESSAGE_PASSWORD			= "Please enter the password.";
		public static string	ALERT_MESSAGE_CONFIRM_PASSWORD	= "Please confirm the password.";
		/// <summary>
		/// Shown when the confirmation entry differs from the password.
		/// </summary>
		public static string	ALERT_MESSAGE_NOT_MATCH_PASSWORD_CONFIRM_PASSWORD = "Password doesn't match.";

		// Registration - Step 2 Alert Message
		public static string	ALERT_MESSAGE_USER_NAME 	= "Please enter your first name.";
		public static string	ALERT_MESSAGE_USER_LAST_NAME 	= "Please enter your last name.";
		public static string	ALERT_MESSAGE_EMPLOYEE_NO	= "Please enter your employee number.";
		public static string	ALERT_MESSAGE_EMAIL_EXIST 	= "Email address is already taken. Please try Log In with same email or Register with a different email address.";
		/// <summary>
		/// Step-two messages for an employee number that is already registered.
		/// </summary>
		public static string	ALERT_MESSAGE_EMPNO_EXIST	= "Employee number is already registered.";

		// Field empty Alert Message
		public static string ALERT_MESSAGE_FIELD_MANDATORY = "All fields are mandatory.";

		// Password Validation Message
		public static string ALERT_MESSAGE_PASSWORD_VALIDATION = "Please choose a password with at least 8 characters which must consist of one capital and one numeric character."; 

		// Login Alert Message
		public static string	ALERT_MESSAGE_INCORRECT_CREDENTIALS = "Incorrect email or password.";

		// Not connected to Internet
		public static string ALERT_MESSAGE_INTERNET_NOT_CONNECTED = "Not connected to internet. Please try again later.";

		// Terms & Conditions 
		public static string ALERT_MESSAGE_TNC_MANDATORY = "You have to accept Terms and Conditions in order to Register.";

		// Forgot Password
		public static string ALERT_MESSAGE_TEMP_PASSWORD_SENT = "We have sent you an email with a temporary password.";
		/// <summary>
		/// Error messages for password updates and for emails not found.
		/// ALERT_MESSAGE_TEMP_PASSWORD_SENT above covers the success case.
		/// </summary>
		public static string ALERT_MESSAGE_ERR_UPDATING_PASS = "Error occured while updating password.";
		public static string ALERT_MESSAGE_EMAIL_NOT_REGISTERED = "This Email address is not registered with our system.";

		// Brand fonts
		public static string FONT_KF_BOLD = "Kingfisher-Bold";
		/// <summary>
		/// Brand font names for the bold, black, italic and light weights.
		/// </summary>
		public static string FONT_KF_BLACK = "Kingfisher-Black";
		public static string FONT_KF_ITALIC = "Kingfisher-Italic";
		public static string FONT_KF_LIGHT = "Kingfisher-Light";

		// Font Name with File
		public static string FONT_KF_REGULAR = "kingfisher-regular";
		/// <summary>
		/// Arial font names. The step-three page passes its bold Arial name as a literal rather
		/// than reading FONT_ARIAL_BOLD.
		/// </summary>
		public static string FONT_ARIAL_REGULAR = "ArialMT";
		public static string FONT_ARIAL_BOLD = "Arial-BoldMT";

		/// <summary>
		/// A shared mutable string that starts empty. Its value is whatever other code last
		/// assigned.
		/// </summary>
		public static string error = "";
	}
}
