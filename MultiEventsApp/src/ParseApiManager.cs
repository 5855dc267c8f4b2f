/*
 * Forwards each backend operation to the IParseAPI implementation given to the constructor, so
 * callers reach the backend through App.ParseApiManagerObject without knowing which implementation
 * runs. Each forwarding method returns the inner call's result directly, without awaiting or
 * inspecting it. Faults, cancellations and status strings such as "Success" therefore reach the
 * caller unchanged. Besides the wrapped object, the only state is notificationObserver, which
 * attachedNotify sets.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace MultiEventsApp{
	public class ParseApiManager{
		
		/// <summary>
		/// Set once by the constructor and read by every forwarding method. A null value is stored
		/// as is and throws NullReferenceException at the first forwarded call.
		/// </summary>
		IParseAPI parseAPIObject;
		/// <summary>
		/// Public and writable either directly or through attachedNotify. No method in this class
		/// reads it.
		/// </summary>
		public BQPushNotification notificationObserver;

		public ParseApiManager(IParseAPI parseAPI)
		{
			this.parseAPIObject = parseAPI;
		}
		public BQPushNotification attachedNotify(BQPushNotification notify){
			
			// Stores notify and returns the same reference, so a caller can attach and keep the
			// observer in one expression. A second call replaces the first observer.
			this.notificationObserver = notify;
			return notificationObserver;
		}
		public Task<string> RegisterUserAsync(BQUser userObject){
			// Returns a status string. BQRegistrationStepThree treats only "Success" as success
			// and then reads the user's ID for the follow-up saves.
			return parseAPIObject.RegisterUserAsync(userObject);
		}

		public Task<string> SaveUserFunctionAsync(BQUserFunction userFunction){
			// The second registration save, made after RegisterUserAsync succeeds, with UserID
			// copied from the registered user.
			return parseAPIObject.SaveUserFunctionAsync(userFunction);
		}
		public Task<string> SaveUserInformationAsync(BQUserInformation userInformation){
			// The third registration save; the caller sets UserID and EmployeeNumber before
			// passing the object in.
			return parseAPIObject.SaveUserInformationAsync(userInformation);
		}
		public Task<string> SaveUserAccomodationAsync(BQUserAccomodation userAccomodation){
			return parseAPIObject.SaveUserAccomodationAsync(userAccomodation);
		}

		public Task<bool> IsEmailAlreadyRegisteredAsync(string email){
			
			// Returns a bool rather than a status string, so it can be tested directly.
			return parseAPIObject.IsEmailAlreadyRegisteredAsync(email);
		}

		public Task<List<BQStore>> GetAllStoresAsync(){

			return parseAPIObject.GetAllStoresAsync();
		}

		public Task<bool> IsEmployeeRegisteredAsync(string employee_no){
			
			return parseAPIObject.IsEmployeeRegisteredAsync(employee_no);
		}

		public Task<BQConferenceDetails> GetConferenceDetailsAsync(string conferenceID){

			return parseAPIObject.GetConferenceDetailsAsync(conferenceID);
		}

		public Task<BQUserAccomodation> GetAccomodationDetailsAsync(string userID){

			return parseAPIObject.GetAccomodationDetailsAsync(userID);
		}

		// Venue
		public Task<BQVenue> GetVenueDetailsAsync(string conferenceID){

			return parseAPIObject.GetVenueDetailsAsync(conferenceID);
		}

		// Login
		public Task<string> LoginAsync(string username, string password){

			return parseAPIObject.LoginAsync(username, password);
		}

		public string GetCurrentUserID(){

			// The only synchronous pass-through: it returns the inner string at once rather than a
			// Task.
			return parseAPIObject.GetCurrentUserID();
		}

		// Forgot Password
		public Task<bool> SendTemporaryPasswordAsync(string email){
			
			return parseAPIObject.SendTemporaryPasswordAsync(email);
		}

		// Change New Password
		public Task<bool> ChangePasswordAsync(string username, string newPassword){
			
			return parseAPIObject.ChangePasswordAsync(username, newPassword);
		}

		// Agenda api
		public Task<List<BQAgenda>> GetAgendaDetailsAsync(string conferenceId, bool spekareRequest)
		{
			// spekareRequest is passed through unchanged; its meaning comes from the IParseAPI
			// implementation.
			return parseAPIObject.GetAgendaDetailsAsync(conferenceId, spekareRequest);
		}

		public Task<List<BQSpeaker>> GetSpeakerListAsync(string conferenceId)
		{
			return parseAPIObject.GetSpeakerListAsync(conferenceId);
		}

		// Search
		public Task<BQSearchList> GetSearchResultAsync( string userName1, string userName2)
		{
			return parseAPIObject.GetSearchResultAsync(userName1, userName2);
		}

		// My Profile Display
		public Task<BQUser> GetUserDetails(BQUser user){
			return parseAPIObject.GetUserDetails(user);
		}

		public Task<string> UpdateUserProfile(BQUser user){

			return parseAPIObject.UpdateUserProfile(user);
		}

		public Task<string> UploadUserPortrait (BQUser user,string imagePath, byte[]data)
		{
			// user, imagePath and data are handed over together. This layer does not check that
			// data matches the file at imagePath.
			return parseAPIObject.UploadUserPortrait(user, imagePath, data);
		}

		// Game Social
		public Task<string> postSocialFeed(BQSocialFeed socialFeed)
		{			
			return parseAPIObject.postSocialFeed(socialFeed);
		}

		public Task<ObservableCollection<BQSocialFeed>> getSocialFeed(string conferenceId)
		{
			// Returns an ObservableCollection, which Xamarin.Forms list views can bind to and then
			// track additions and removals in.
			return parseAPIObject.getSocialFeed(conferenceId);
		}

		public Task<string> postAndUpdateSocialFeed(BQSocialFeed socialFeed)
		{
			return parseAPIObject.postAndUpdateSocialFeed(socialFeed);
		}

		public Task<BQAgendaDocumentList> GetAgendaDocumentAsync(string agendaId)
		{
			return parseAPIObject.GetAgendaDocumentAsync(agendaId);
		}

		public Task<string> SaveAgendaFeedbackAsync(BQFeedbackAgenda agendaFeedback)
		{
			return parseAPIObject.SaveAgendaFeedbackAsync(agendaFeedback);
		}

		public Task<ObservableCollection<BQQnA>> GetQuestionAnswersAsync(string agendaId)
		{
			return parseAPIObject.GetQuestionAnswersAsync(agendaId);
		}

		public Task<BQQnALikeList> GetQuestionLikesAsync(string applicationId)
		{
			return parseAPIObject.GetQuestionLikesAsync(applicationId);
		}

		public Task<string> UpdateQnALikeAsync(BQQnALikeUpdate qnaLikeUpdate)
		{
			return parseAPIObject.UpdateQnALikeAsync(qnaLikeUpdate);
		}

		public Task<string> postQuestionAsync(BQQnA postQuestion)
		{			
			return parseAPIObject.postQuestionAsync(postQuestion);
		}

		public Task<List<BQCompetationQuestion>> GetCompetitionQuestionListAsync(string competitionId)
		{
			return parseAPIObject.GetCompetitionQuestionListAsync(competitionId);
		}


		public Task<string> submitAnswerAsync(BQSubmitAnswer answer)
		{		
			return parseAPIObject.submitAnswerAsync(answer);
		}

		public Task<string>IsAlreadyAnsweredAsync(string userId)
		{
			// Yields a single string for the user ID, while IsAlreadyAnsweredAsyncNew below yields
			// a list of answer records.
			return parseAPIObject.IsAlreadyAnsweredAsync(userId);
		}

		public Task<List<BQAbout>> GetAboutFloorPlanAsync(string applicationId)
		{
			return parseAPIObject.GetAboutFloorPlanAsync(applicationId);
		}

		public Task<BQAbout> GetAboutConferenceAsync(string applicationId)
		{
			return parseAPIObject.GetAboutConferenceAsync(applicationId);
		}

		public Task<List<BQScannedUrl>> GetPreviousScanListAsync(string userId)
		{
			return parseAPIObject.GetPreviousScanListAsync(userId);
		}

		public Task<string> sendQRScannerUrlAsync(BQScannedUrl url)
		{		
			return parseAPIObject.sendQRScannerUrlAsync(url);
		}

		public Task<List<BQFeedbackAgenda>> GetAgendaFeedbackListAsync(string conferenceId)
		{			
			return parseAPIObject.GetAgendaFeedbackListAsync(conferenceId);
		}

		public Task<BQSearchList>getUserPortrait(BQSearchList searchlist)
		{			
			// Takes and returns a BQSearchList. Whether the same instance comes back depends on
			// the implementation.
			return parseAPIObject.getUserPortrait(searchlist);
		}

		// Push messages
		public Task<ObservableCollection<BQPushMessage>> GetPushMessages(string applicationId)
		{			
			return parseAPIObject.GetPushMessages(applicationId);
		}

		public Task<string> postPushMessageDeliveredStatus(BQPushMessage message)
		{			
			// Returns a status string from the delivered-status post, in the same form as the
			// other save calls.
			return parseAPIObject.postPushMessageDeliveredStatus(message);
		}

		// Competition answer details
		public Task<List<BQUserCompetitionAns>> IsAlreadyAnsweredAsyncNew(string userId)
		{
			// Returns the user's answer records as a list, so a caller can check for an empty list
			// instead of parsing a string.
			return parseAPIObject.IsAlreadyAnsweredAsyncNew(userId);
		}
	}
}
