/*
 * Asynchronous backend contract for the events app. It covers registering and logging in users and
 * saving their function, information and accommodation records. It also reads conference, venue,
 * agenda, speaker, Q&A, social feed, competition, floor plan, scan and push-message data. Writes
 * mostly return a Task of string, and reads return typed objects or lists. Calls are keyed by
 * conference, application, agenda or user IDs passed as strings, and GetCurrentUserID is the only
 * synchronous member.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace MultiEventsApp
{
    public interface IParseAPI
    {
        /// <summary>
        /// Registration covers only the BQUser; function, information and accommodation each have
        /// their own save call.
        /// </summary>
        Task<string> RegisterUserAsync(BQUser userObject);
        Task<string> SaveUserFunctionAsync(BQUserFunction userFunction);
        Task<string> SaveUserInformationAsync(BQUserInformation userInformation);
        Task<string> SaveUserAccomodationAsync(BQUserAccomodation userAccomodation);
        Task<bool> IsEmailAlreadyRegisteredAsync(string email);
        Task<List<BQStore>> GetAllStoresAsync();
        Task<bool> IsEmployeeRegisteredAsync(string employee_no);
        Task<BQConferenceDetails> GetConferenceDetailsAsync(string conferenceID);
        Task<BQUserAccomodation> GetAccomodationDetailsAsync(string userID);
        Task<BQVenue> GetVenueDetailsAsync(string conferenceID);

        Task<string> LoginAsync(string username, string password);
        string GetCurrentUserID();
        Task<bool> SendTemporaryPasswordAsync(string email);
        Task<bool> ChangePasswordAsync(string username, string newPassword);
        /// <summary>
        /// The bool flag marks a speaker request; either way the result is the same BQAgenda list
        /// type.
        /// </summary>
        Task<List<BQAgenda>> GetAgendaDetailsAsync(string conferenceId, bool SpeakerRequest);
        Task<List<BQSpeaker>> GetSpeakerListAsync(string conferenceId);
        Task<BQSearchList> GetSearchResultAsync(string userName1, string userName2);
        Task<BQUser> GetUserDetails(BQUser user);
        Task<BQAgendaDocumentList> GetAgendaDocumentAsync(string agendaId);
        Task<string> SaveAgendaFeedbackAsync(BQFeedbackAgenda agendaFeedback);
        /// <summary>
        /// ObservableCollection raises change notifications, so a bound list updates when items are
        /// added.
        /// </summary>
        Task<ObservableCollection<BQQnA>> GetQuestionAnswersAsync(string agendaId);
        Task<BQQnALikeList> GetQuestionLikesAsync(string applicationId);
        Task<string> UpdateQnALikeAsync(BQQnALikeUpdate qnaLikeUpdate);


        Task<string> postQuestionAsync(BQQnA postQuestion);
        Task<string> UpdateUserProfile(BQUser user);
        /// <summary>
        /// Receives the image both as a file path and as raw bytes, along with the owning user.
        /// </summary>
        Task<string> UploadUserPortrait(BQUser user, string imagePath, byte[] data);
        Task<string> postSocialFeed(BQSocialFeed socialFeed);
        Task<ObservableCollection<BQSocialFeed>> getSocialFeed(string conferenceId);
        Task<string> postAndUpdateSocialFeed(BQSocialFeed socialFeed);
        Task<List<BQCompetationQuestion>> GetCompetitionQuestionListAsync(string competitionId);
        Task<string> submitAnswerAsync(BQSubmitAnswer answer);
        Task<string> IsAlreadyAnsweredAsync(string userId);

        Task<List<BQAbout>> GetAboutFloorPlanAsync(string applicationId);
        Task<BQAbout> GetAboutConferenceAsync(string applicationId);
        Task<List<BQScannedUrl>> GetPreviousScanListAsync(string userId);
        Task<string> sendQRScannerUrlAsync(BQScannedUrl url);
        Task<List<BQFeedbackAgenda>> GetAgendaFeedbackListAsync (string conferenceId);
        Task<ObservableCollection<BQPushMessage>> GetPushMessages(string applicationId);
        Task<string> postPushMessageDeliveredStatus(BQPushMessage message);
        Task<BQSearchList> getUserPortrait(BQSearchList searchlist);
        /// <summary>
        /// Takes the same user ID as IsAlreadyAnsweredAsync but yields a list of answer records
        /// instead of a string.
        /// </summary>
        Task<List<BQUserCompetitionAns>> IsAlreadyAnsweredAsyncNew(string userId);


    }
}
