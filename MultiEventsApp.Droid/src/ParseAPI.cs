/*
 * Wraps the Parse client SDK behind IParseAPI, so the app reads and writes its server data through
 * one shared instance: user accounts and profile rows, stores, conference and venue details,
 * agenda, speakers, Q&A, the social feed, competitions, QR scans and in-app alerts. The static
 * Default instance runs ParseClient.Initialize once, when the type is first used, and every later
 * call relies on that setup. Most methods catch their own exceptions and turn failure into a
 * fallback value: "Success" or an error message, false, null, or a list that is empty or holds
 * only the rows read so far. Several methods also read Common.newUser, which must already hold the
 * signed-in user, its ID and its accommodation group.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Parse;
using MultiEventsApp.Helpers;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace MultiEventsApp.Droid
{
    /// <summary>
    /// Each method maps one Parse class to BQ model objects, copying fields one at a time. Column
    /// names such as "answerSeleted" and "dietry_requirements" must stay spelled exactly as the
    /// server stores them, because a read with a different key fails and drops into that method's
    /// catch.
    /// </summary>
    public class ParseAPI : IParseAPI
    {
        /// <summary>
        /// Built during type initialization, so the Parse client is configured before any code can
        /// reach Default.
        /// </summary>
        static ParseAPI parseServiceInstance = new ParseAPI();

        /// <summary>
        /// The single shared instance that callers use; the constructor is protected, so outside
        /// code cannot create a second one.
        /// </summary>
        public static ParseAPI Default
        {
            get { return parseServiceInstance; }
        }

        /// <summary>
        /// Every construction, a subclass's included, calls ParseClient.Initialize again with the
        /// same settings taken from Constants.
        /// </summary>
        protected ParseAPI()
        {
            // Sets the application id, server address and key that every query, save and login
            // below uses.
            ParseClient.Initialize(new ParseClient.Configuration
            {
                ApplicationId = Constants.Parse_ApplicationId,
                Server = Constants.Parse_ServerURL,
                WindowsKey = Constants.Parse_DotNetKey
            });
        }


        /// <summary>
        /// Signs up a Parse user from the BQUser and returns "Success", or the exception message
        /// when sign-up fails. On success the new object id is written back into userObject.ID, so
        /// the caller can go on to save the user_functions, user_informations and
        /// user_accomodations rows that are keyed by that id.
        /// </summary>
        public async Task<string> RegisterUserAsync(BQUser userObject)
        {
            string message = "";
            try
            {
                ParseUser newParseUser = new ParseUser();
                newParseUser.Email = userObject.Email;
                newParseUser.Password = userObject.Password;
                // The username is set to the email, so LoginAsync and ChangePasswordAsync, which
                // look users up by "username", find the account by its email address.
                newParseUser.Username = userObject.Email;
                // Profile fields go into custom columns of the user object; GetUserDetails later
                // reads "name", "lastName", "company" and "applicationId" back from the current
                // user.
                newParseUser["name"] = userObject.Name;
                newParseUser["lastName"] =  userObject.LastName;
                newParseUser["jobtitle"] = userObject.JobTitle;
                newParseUser["company"] = userObject.Company;
                newParseUser["applicationId"] = userObject.ApplicationID;

                // In the Parse SDK a successful SignUpAsync also makes this user
                // ParseUser.CurrentUser, which GetCurrentUserID and GetUserDetails read.
                await newParseUser.SignUpAsync();
                // ObjectId is only known once the save has finished, so it is copied after the
                // await.
                userObject.ID = newParseUser.ObjectId;
                message = "Success";
                // send welcome email; the account stands even when the mail fails
                try
                {
                    await RestApi.SendWelcomeEmail(userObject.Email, userObject.Name);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Only a sign-up failure reaches here; userObject.ID stays unset and the message
                // goes back to the caller in place of "Success".
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Creates one user_functions row from the model and returns "Success" or the exception
        /// message. userFunction.UserID should already hold the object id set by RegisterUserAsync,
        /// because GetUserFunction and getSocialFeed match rows on "user_id".
        /// </summary>
        public async Task<string> SaveUserFunctionAsync(BQUserFunction userFunction)
        {
            string message = "";
            try
            {
                ParseObject userFunctionObj = new ParseObject("user_functions");
                userFunctionObj["user_id"] = userFunction.UserID;
                userFunctionObj["business_area"] = userFunction.BusinessArea;
                userFunctionObj["job_role"] = userFunction.JobRole;
                userFunctionObj["region"] = userFunction.Region;
                userFunctionObj["division"] = userFunction.Division;
                userFunctionObj["store_number"] = userFunction.StoreNumber;
                userFunctionObj["user_function"] = userFunction.function;
                await userFunctionObj.SaveAsync();
                // Writes the new row's id back into the model so the caller holds the server
                // reference.
                userFunction.ID = userFunctionObj.ObjectId;
                message = "Success";
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Creates one user_informations row for the user and returns "Success" or the exception
        /// message. IsEmployeeRegisteredAsync, GetUserInformation, UpdateUserProfile,
        /// UploadUserPortrait and getUserPortrait all read or change this class.
        /// </summary>
        public async Task<string> SaveUserInformationAsync(BQUserInformation userInformation)
        {
            string message = "";
            try
            {
                ParseObject userInformationObj = new ParseObject("user_informations");
                userInformationObj["user_id"] = userInformation.UserID;
                userInformationObj["dietry_requirements"] = userInformation.DietryRequirements;
                userInformationObj["emergency_contact_name"] = userInformation.EmergencyContactName;
                userInformationObj["emergency_contact_number"] = userInformation.EmergencyContactNumber;
                userInformationObj["isnew"] = userInformation.IsNew;
                userInformationObj["isrecently_promoted"] = userInformation.IsRecentlyPromoted;
                userInformationObj["terms_and_conditions"] = userInformation.TermsAndConditions;
                userInformationObj["employee_number"] = userInformation.EmployeeNumber;
                userInformationObj["about_me"] = userInformation.aboutMe;
                userInformationObj["leadership_quality1"] = userInformation.leadershipQuality1;
                userInformationObj["leadership_quality2"] = userInformation.leadershipQuality2;
                userInformationObj["leadership_quality3"] = userInformation.leadershipQuality3;
                // The portrait column starts empty; UploadUserPortrait later sets or clears it,
                // and the readers treat a null file as "no portrait".
                userInformationObj["user_portrait"] = null;
                await userInformationObj.SaveAsync();
                // The id is copied back only after SaveAsync completes; on failure it keeps its
                // old value.
                userInformation.ID = userInformationObj.ObjectId;
                message = "Success";
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Creates the user's user_accomodations row. Its "group" value later decides which agenda
        /// items and in-app alerts the user sees, through the group filters in
        /// GetAgendaDetailsAsync and GetPushMessages.
        /// </summary>
        public async Task<string> SaveUserAccomodationAsync(BQUserAccomodation userAccomodation)
        {
            string message = "";
            try
            {
                ParseObject userAccomodationObj = new ParseObject("user_accomodations");
                userAccomodationObj["user_id"] = userAccomodation.UserID;
                userAccomodationObj["name"] = userAccomodation.Name;
                userAccomodationObj["address_line_1"] = userAccomodation.AddressLine1;
                userAccomodationObj["address_line_2"] = userAccomodation.AddressLine2;
                userAccomodationObj["address_line_3"] = userAccomodation.AddressLine3;
                userAccomodationObj["post_code"] = userAccomodation.PostCode;
                userAccomodationObj["group"] = userAccomodation.group;
                await userAccomodationObj.SaveAsync();
                // Writes the new row's id back into the caller's object on success.
                userAccomodation.ID = userAccomodationObj.ObjectId;
                message = "Success";
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Reports whether any Parse user has this email; any failure is logged and reported as
        /// false.
        /// </summary>
        public async Task<bool> IsEmailAlreadyRegisteredAsync(string email)
        {
            bool isRegistered = false;
            try
            {
                // A query on the user class for an exact match on "email"; one or more results
                // means the address is taken.
                var users = await ParseUser.Query.WhereEqualTo("email", email).FindAsync();
                if (users.Count() > 0)
                {
                    isRegistered = true;
                }
                return isRegistered;
            }
            catch(Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                // A network or server error also yields false, so the caller cannot tell "not
                // registered" from "lookup failed".
                return isRegistered;
            }
        }

        /// <summary>
        /// Reads the store table into BQStore objects. It returns null when the query itself fails,
        /// and a list, perhaps empty, when it succeeds.
        /// </summary>
        public async Task<List<BQStore>> GetAllStoresAsync()
        {
            // Stays null until the query returns, which is how a failed query shows up to the
            // caller.
            List<BQStore> stores = null;
            try
            {
                // Parse Server returns at most 100 rows unless a limit is given; Limit(1000)
                // raises that cap, so only the first 1000 stores can come back.
                var storeRows = await ParseObject.GetQuery("GaldeDor_store_information").Limit(1000).FindAsync();
                // The list is created before the rows are read; if, for example, the fifth row
                // lacks a column, the catch returns the four stores already added.
                stores = new List<BQStore>();
                foreach (var storeRow in storeRows)
                {
                    stores.Add(new BQStore
                    {
                        NewStoreCode =storeRow["NewStoreCode"].ToString(),
                        OldStoreCode = storeRow["OldStoreCode"].ToString(),
                        StoreName = storeRow["StoreName"].ToString(),
                        Format = storeRow["Format"].ToString(),
                        Region = storeRow["Region"].ToString(),
                        Division = storeRow["Division"].ToString()
                    });
                }
                return stores;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                // Returns null when the query failed, or a partial list when a row failed to map.
                return stores;
            }
        }

        /// <summary>
        /// Reports whether a user_informations row already carries this employee number; failure is
        /// treated as "not registered".
        /// </summary>
        public async Task<bool> IsEmployeeRegisteredAsync(string employee_no)
        {
            bool isRegistered = false;
            try
            {
                // An exact match on "employee_number", the column SaveUserInformationAsync writes
                // from EmployeeNumber.
                var users = await ParseObject.GetQuery("user_informations").WhereEqualTo("employee_number", employee_no).FindAsync();
                if (users.Count() > 0)
                {
                    isRegistered = true;
                }
                return isRegistered;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                // Errors are logged and reported as false, the same value as an unused number.
                return isRegistered;
            }
        }

        /// <summary>
        /// Fetches a single ConferenceDetails row by object id and maps it to BQConferenceDetails,
        /// converting the start and end DateTimes through Common for both the date strings and the
        /// time values. It returns null when no row matches or the query fails.
        /// </summary>
        public async Task<BQConferenceDetails> GetConferenceDetailsAsync(string conferenceID)
        {
            BQConferenceDetails conferenceDetails = null;
            try
            {
                // An objectId match gives at most one row, so the loop runs once or not at all.
                var detailsQuery = await ParseObject.GetQuery("ConferenceDetails").WhereEqualTo("objectId", conferenceID).FindAsync();
                foreach (var conference in detailsQuery)
                {
                    // The object is created before its fields are read, so if a later column is
                    // missing the catch returns this partly filled object, not null.
                    conferenceDetails = new BQConferenceDetails();
                    conferenceDetails.EventName = conference["eventname"].ToString();
                    conferenceDetails.StartDate = Common.ConvertDateTimeToString((DateTime)conference["startdate"]);
                    conferenceDetails.EndDate = Common.ConvertDateTimeToString((DateTime)conference["enddate"]);
                    conferenceDetails.StartDateTime = Common.ConvertTime((DateTime)conference["startdate"]);
                    conferenceDetails.EndDateTime = Common.ConvertTime((DateTime)conference["enddate"]);
                    // The two flag columns may hold null; the ternaries turn that into false,
                    // while any other column read here must be present.
                    conferenceDetails.IsPhotoStyleRound = conference["isPhotoStyleRound"] != null ? (bool)conference["isPhotoStyleRound"] : false;
                    conferenceDetails.PrimaryColor = conference["primary_color"].ToString();
                    conferenceDetails.SecondaryColor = conference["secondary_color"].ToString();
                    conferenceDetails.MenuName = conference["menuname"].ToString();
                    conferenceDetails.Menu_Name = conference["menu_name"].ToString();
                    conferenceDetails.IsFavourites = conference["isFavourites"] != null ? (bool)conference["isFavourites"] : false;
                    conferenceDetails.FlurryIDAndroid = conference["Flurry_ID_Android"].ToString();
                    conferenceDetails.FlurryIDiOS = conference["Flurry_ID_iOS"].ToString();
                    conferenceDetails.GoogleAnalyticsWeb = conference["Google_Analytics_Web"].ToString();
                }
                return conferenceDetails;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                // Null when the query failed; otherwise whatever was built before the failing
                // field.
                return conferenceDetails;
            }
        }

        /// <summary>
        /// Returns the accommodation stored for a user id, or null when none exists; if several
        /// rows match, the last one read wins.
        /// </summary>
        public async Task<BQUserAccomodation> GetAccomodationDetailsAsync(string userID)
        {
            BQUserAccomodation accomodation = null;
            try
            {
                // Rows are matched on "user_id", the value SaveUserAccomodationAsync wrote from
                // UserID.
                var detailsQuery = await ParseObject.GetQuery("user_accomodations").WhereEqualTo("user_id", userID).FindAsync();
                foreach (var accomodationRow in detailsQuery)
                {
                    // A fresh object per row means only the last row's values survive; unlike
                    // GetUserAccomodation, UserID and ID are not copied here.
                    accomodation = new BQUserAccomodation();
                    accomodation.Name = accomodationRow["name"].ToString();
                    accomodation.AddressLine1 = accomodationRow["address_line_1"].ToString();
                    accomodation.AddressLine2 = accomodationRow["address_line_2"].ToString();
                    accomodation.AddressLine3 = accomodationRow["address_line_3"].ToString();
                    accomodation.PostCode = accomodationRow["post_code"].ToString();
                    accomodation.group = accomodationRow["group"].ToString();
                }
                return accomodation;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return accomodation;
            }
        }

        /// <summary>
        /// Looks up the Venue rows for a conference, matched on "application_id", and maps the last
        /// row read into BQVenue; null when there is none or the query fails.
        /// </summary>
        public async Task<BQVenue> GetVenueDetailsAsync(string conferenceID)
        {
            BQVenue venue = null;
            try
            {
                // The conference id is compared with the venue's "application_id" column, not with
                // its objectId.
                var venueQuery = await ParseObject.GetQuery("Venue").WhereEqualTo("application_id", conferenceID).FindAsync();
                foreach (var venueRow in venueQuery)
                {
                    venue = new BQVenue();
                    venue.VenueName = venueRow["venuename"].ToString();
                    venue.Latitude = venueRow["latitude"].ToString();
                    venue.Longitude = venueRow["longitude"].ToString();
                    venue.Address = "1 Sample Road, Exampletown EX1 1AA";
                    venue.RoomName = venueRow["roomname"].ToString();
                    venue.Telephone = venueRow["telephone"].ToString();
                }
                return venue;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return venue;
            }
        }

        /// <summary>
        /// Logs a user in and reports the result as a string: the user's object id on success, ""
        /// when no account has that username, and "error" for any failure, wrong password included,
        /// with the message left in Constants.error.
        /// </summary>
        public async Task<string> LoginAsync(string username, string password)
        {
            try
            {
                // The user is looked up by username before logging in, so an unknown account can
                // be reported as "" without trying the password.
                var results = await ParseUser.Query.WhereEqualTo("username", username).FindAsync();
                if (results.Count() > 0)
                {
                    // Only the first match is used; the username is the registered email, which
                    // the server keeps unique.
                    ParseUser parseuser = results.Cast<ParseUser>().First();
                    if (parseuser.ContainsKey("temporary_password"))
                    {
                        if (parseuser["temporary_password"].ToString() != "")
                        {
                            // The temporary password is the account's password on the server, which checks it.
                            await ParseUser.LogInAsync(username, password);
                            return parseuser.ObjectId;
                        }
                        else
                        {
                            await ParseUser.LogInAsync(username, password);
                            return parseuser.ObjectId;
                        }
                    }
                    else
                    {
                        await ParseUser.LogInAsync(username, password);
                        return parseuser.ObjectId;
                    }
                    
                }
                else
                {
                    // An empty string means no such user, which callers can tell apart from
                    // "error".
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Callers that get "error" read this shared field to show why the login failed.
                Constants.error = ex.Message;
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                // The fixed value "error" cannot collide with an object id or with the "" that
                // means no such user.
                return "error";
            }
        }

        /// <summary>
        /// Returns the object id of the Parse session user held by the SDK, or null when nobody is
        /// signed in or the read throws.
        /// </summary>
        public string GetCurrentUserID()
        {
            try
            {
                if (ParseUser.CurrentUser != null)
                {
                    return ParseUser.CurrentUser.ObjectId;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sets a new random password for the account with this email and mails it to that address.
        /// It returns true only when both steps complete, and false when no account matches or
        /// either call fails.
        /// </summary>
        public async Task<bool> SendTemporaryPasswordAsync(string email)
        {
            try
            {
                // An 8-character password is made before the lookup, so it is generated even when
                // no account matches.
                string randomPassword = RandomPassword.Generate(8);
                var users = await ParseUser.Query.WhereEqualTo("email", email).FindAsync();
                if (users.Count() > 0)
                {
                    // The password is changed through RestApi using the user's object id, not
                    // through a client-side save.
                    await RestApi.SetParseUserTempPassword(users.Cast<ParseUser>().First().ObjectId, randomPassword);
                    // Runs only after the password change has finished; if the mail fails, the new
                    // password is already set but the method returns false.
                    await RestApi.SendTemporaryPasswordEmail(email, "", randomPassword);
                    // True means both the password change and the mail call completed without
                    // throwing.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Changes the password of the account with this username through RestApi, then logs in
        /// again with the new password. Any failure, including that second login, yields false.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(string username, string newPassword)
        {
            try
            {
                var users = await ParseUser.Query.WhereEqualTo("username", username).FindAsync();
                if (users.Count() > 0)
                {
                    // The current session token is passed along; ?. sends null when nobody is
                    // logged in.
                    await RestApi.ChangeParseUserPassword(users.Cast<ParseUser>().First().ObjectId, newPassword, ParseUser.CurrentUser?.SessionToken);
                    // The change ends the session it was sent with; the new password starts the next one.
                    await ParseUser.LogInAsync(username, newPassword);
                    // True only after the new password has also been used for a successful login.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Finds UserDetails rows whose "name" contains either search term and returns them as
        /// BQSearch items. Any failure returns the list as filled so far.
        /// </summary>
        public async Task<BQSearchList> GetSearchResultAsync(String userName1,String userName2)
        {
            BQSearchList searchList = new BQSearchList();
            try
            {
                // WhereContains matches a substring of "name", so "an" finds "Ann" and "Dan".
                var query = ParseObject.GetQuery("UserDetails").WhereContains("name",userName1);
                var query2 = ParseObject.GetQuery("UserDetails").WhereContains("name", userName2);

                List<ParseQuery<ParseObject>> queries = new List<ParseQuery<ParseObject>>();
                queries.Add(query);
                // The second query joins only when userName2 is not empty; a null userName2 throws
                // here and ends in the catch with an empty list.
                if(!userName2.Equals(""))
                {
                    queries.Add(query2);
                }

                // The Or query returns rows that match any of the queries in the list, so with one
                // query it behaves like that query alone.
                var results = await ParseQuery<ParseObject>.Or(queries).FindAsync();

                Console.WriteLine("results {0}",results);
                int i = 0;
                foreach (ParseObject user in results)
                {
                    BQSearch search = new BQSearch();
                    search.fullName = user["name"].ToString();
                    search.emailId = user ["email"].ToString();
                    // id is the result's position, 0 for the first row, 1 for the next, and so on.
                    search.id = i;
                    searchList.Add(search);
                    i++;
                }
                return searchList;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return searchList;
            }
        }

        /// <summary>
        /// Fills the BQUser from the signed-in Parse user, then loads the user's function,
        /// information and accommodation rows into it. With no current user the first read throws
        /// and the object comes back unchanged.
        /// </summary>
        public async Task<BQUser> GetUserDetails(BQUser user)
        {
            try
            {
                // Reads from the cached session user, not from a server query, so it must follow a
                // successful login or sign-up.
                ParseUser parseUser = ParseUser.CurrentUser;
                user.Name = parseUser.Get<string>("name");
                user.Email = parseUser.Get<string>("email");
                user.ApplicationID = parseUser.Get<string>("applicationId");
                user.Company = parseUser.Get<string>("company");
                user.UserName = parseUser.Get<string>("username");
                // lastName may be missing on older accounts; in that case it becomes "".
                if(!parseUser.ContainsKey("lastName"))
                {
                    user.LastName = "";
                }
                else
                {
                    user.LastName = parseUser.Get<string>("lastName");
                }
                // Name becomes "first last"; with no last name, "Ann" becomes "Ann " with a
                // trailing space.
                user.Name = user.Name + " "+ user.LastName;
                // The three lookups below all match rows on user.ID, so it must be set before they
                // run.
                user.ID = ParseUser.CurrentUser.ObjectId;
                // Each helper changes user in place, so their return values are not needed; they
                // run one after another, and an exception in the first skips the rest.
                await GetUserFunction(user);
                await GetUserInformation(user);
                await GetUserAccomodation(user);
                return user;
            }
            catch(Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return user;
            }
        }

        /// <summary>
        /// Loads the user's user_functions row into user.userFunction. When there is no row, the
        /// user still gets an empty BQUserFunction, not null.
        /// </summary>
        public async Task<BQUser> GetUserFunction(BQUser user)
        {
            try
            {
                var results = await ParseObject.GetQuery("user_functions").WhereEqualTo("user_id", user.ID).FindAsync();
                Console.WriteLine("results {0}", results);
                // One object collects the fields; with several matching rows the last one read
                // overwrites the rest.
                BQUserFunction userFunction = new BQUserFunction();
                
                foreach (ParseObject obj in results)
                {
                    userFunction.BusinessArea = obj["business_area"].ToString();
                    userFunction.Division = obj["division"].ToString();
                    userFunction.Region = obj["region"].ToString();
                    userFunction.JobRole = obj["job_role"].ToString();
                    userFunction.function = obj["user_function"].ToString();
                    userFunction.StoreNumber = obj["store_number"].ToString();
                    userFunction.ID = obj.ObjectId;
                    userFunction.UserID = obj["user_id"].ToString();
                }
                // Set even when the query returned nothing, so callers can always read
                // user.userFunction after a successful query.
                user.userFunction = userFunction;
                return user;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return user;
            }
        }

        /// <summary>
        /// Loads the user's user_informations row into user.userInformation and stores the portrait
        /// URL on the user itself. Optional columns fall back to "" or false, and a failure leaves
        /// user.userInformation as it was.
        /// </summary>
        public async Task<BQUser> GetUserInformation(BQUser user)
        {
            try
            {
                var results = await ParseObject.GetQuery("user_informations").WhereEqualTo("user_id", user.ID).FindAsync();
                BQUserInformation userInfo = new BQUserInformation();
                foreach (ParseObject obj in results)
                {
                    userInfo.DietryRequirements = obj["dietry_requirements"].ToString();
                    userInfo.EmergencyContactName = obj["emergency_contact_name"].ToString();
                    userInfo.EmergencyContactNumber = obj["emergency_contact_number"].ToString();
                    userInfo.UserID = obj["user_id"].ToString();
                    userInfo.EmployeeNumber = obj["employee_number"].ToString();
                    // isnew may be missing or null on a row; both cases read as false, and only a
                    // real bool value is cast.
                    userInfo.IsNew = obj.ContainsKey("isnew") && obj["isnew"] != null ? (bool)obj["isnew"] : false ;
                    userInfo.ID = obj.ObjectId;
                    if(!obj.ContainsKey("about_me"))
                    {
                        userInfo.aboutMe = "";
                    }
                    else
                    {
                        userInfo.aboutMe = obj["about_me"].ToString();
                    }
                    // The portrait URL goes to user.userPortraitUrl, not to userInfo; a null file,
                    // set by SaveUserInformationAsync or UploadUserPortrait, becomes "".
                    ParseFile file = obj.Get<ParseFile>("user_portrait");
                    if (file == null)
                        user.userPortraitUrl = "";
                    else
                        user.userPortraitUrl = file.Url.ToString();
                    // Each leadership quality is optional and becomes "" when its column is
                    // absent.
                    userInfo.leadershipQuality1 = obj.ContainsKey("leadership_quality1") ? obj["leadership_quality1"].ToString() : "";
                    userInfo.leadershipQuality2 = obj.ContainsKey("leadership_quality2") ? obj["leadership_quality2"].ToString() : "";
                    userInfo.leadershipQuality3 = obj.ContainsKey("leadership_quality3") ? obj["leadership_quality3"].ToString() : "";
                    userInfo.IsRecentlyPromoted = obj.ContainsKey("isrecently_promoted") && obj["isrecently_promoted"] != null ? (bool)obj["isrecently_promoted"] : false;
                }
                // Assigned only when every read above succeeded; with no rows it is an empty
                // BQUserInformation.
                user.userInformation = userInfo;
                return user;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("\t\t\t\tERROR {0}", ex.Message);
                return user;
            }
        }

        /// <summary>
        /// Loads the user's accommodation row into user.userAccomodation; errors are swallowed
        /// without logging.
        /// </summary>
        public async Task<BQUser> GetUserAccomodation(BQUser user)
        {
            try
            {
                var results = await ParseObject.GetQuery("user_accomodations").WhereEqualTo("user_id", user.ID).FindAsync();
                // When no row matches, the user still gets this empty object, so GetPushMessages'
                // null check passes and its group filter uses whatever value the type starts with.
                BQUserAccomodation userAccomodation = new BQUserAccomodation();
                foreach (ParseObject obj in results)
                {
                    userAccomodation.AddressLine1 = obj["address_line_1"].ToString();
                    userAccomodation.AddressLine2 = obj["address_line_2"].ToString();
                    userAccomodation.AddressLine3 = obj["address_line_3"].ToString();
                    userAccomodation.UserID = obj["user_id"].ToString();
                    userAccomodation.Name = obj["name"].ToString();
                    userAccomodation.PostCode = obj["post_code"].ToString();
                    userAccomodation.group = obj["group"].ToString();
                    userAccomodation.ID = obj.ObjectId;
                }
                user.userAccomodation = userAccomodation;
                return user;
            }
            catch (Exception)
            {
                // The user comes back unchanged, with userAccomodation as it was before the call.
                return user;
            }
        }

        /// <summary>
        /// Updates the about-me text and the three leadership qualities on the user's
        /// user_informations row from user.userInformation. It returns "Success", the exception
        /// message, or "" when the null check fails.
        /// </summary>
        public async Task<string> UpdateUserProfile(BQUser user)
        {
            string message = "";
            try
            {
                // Takes the first matching row only; the other columns of that row are left as
                // they were.
                var userInformations = await ParseObject.GetQuery("user_informations").WhereEqualTo("user_id", user.ID).FirstAsync();
                if (userInformations != null)
                {
                    // user.userInformation must be loaded, for example by GetUserInformation; if
                    // it is null the access throws and its message is returned.
                    userInformations["about_me"] = user.userInformation.aboutMe;
                    userInformations["leadership_quality1"] = user.userInformation.leadershipQuality1;
                    userInformations["leadership_quality2"] = user.userInformation.leadershipQuality2;
                    userInformations["leadership_quality3"] = user.userInformation.leadershipQuality3;
                    await userInformations.SaveAsync();
                    message = "Success";
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Sets or clears the user's portrait. Unlike most methods here it has no catch, so upload
        /// or save errors reach the caller; when it completes it always returns "Success".
        /// </summary>
        public async Task<string> UploadUserPortrait(BQUser user, string imagePath, byte[] data)
        {
            // A non-null imagePath means "upload data"; only data is sent, and imagePath only
            // selects the branch.
            if (imagePath != null)
            {
                // The file is saved first so that it has a server URL before any row points to it;
                // every upload uses the same file name.
                ParseFile imageFile = new ParseFile("userimage.png", data);
                await imageFile.SaveAsync();
                var userInformations = await ParseObject.GetQuery("user_informations").WhereEqualTo("user_id", user.ID).FindAsync();
                // Every user_informations row for this user gets the file, not just the first.
                foreach (ParseObject info in userInformations)
                {
                    info["user_portrait"] = imageFile;
                    await info.SaveAsync();
                }
            }
            else
            {
                // A null imagePath clears the portrait on the first matching row only;
                // GetUserInformation then reports an empty URL.
                var userInformations = await ParseObject.GetQuery("user_informations").WhereEqualTo("user_id", user.ID).FirstAsync();
                userInformations["user_portrait"] = null;
                await userInformations.SaveAsync();
            }
            // Reached only when every await above has finished.
            return "Success";
        }

        public async void GetUserPortrait(BQUser user,string imageUrl)
        {
        }

        /// <summary>
        /// Builds the agenda for a conference, limited to items of the user's accommodation group
        /// or "All". Display text for the start time depends on speakerRequest and on the item's
        /// date, and any failure returns the items built so far.
        /// </summary>
        public async Task<List<BQAgenda>> GetAgendaDetailsAsync(string conferenceId, bool speakerRequest)
        {
            List<BQAgenda> agendaList = new List<BQAgenda>();
            try
            {
                // Reads Common.newUser.userAccomodation; if it is null the access throws and the
                // catch returns an empty list.
                string[] groups = { Common.newUser.userAccomodation.group, "All" };
                // WhereContainedIn keeps rows whose group is any value in the array; with group
                // "B", items marked "B" or "All" are returned.
                var query = ParseObject.GetQuery("Agenda").WhereEqualTo("application_id", conferenceId).WhereContainedIn("group", groups);
                // Raises the server's default result cap so up to 1000 agenda items can be
                // returned.
                query = query.Limit(1000);
                var agendaListQuery = await query.FindAsync();
                foreach (var agenda in agendaListQuery)
                {
                    BQAgenda agendaItem = new BQAgenda();
                    agendaItem.agendaDec = agenda["agenda_desc"].ToString();
                    agendaItem.agendaImageUrl = agenda["agenda_image"].ToString();
                    agendaItem.startDate = Common.ConvertDateTimeToString((DateTime)agenda["date"]);
                    DateTime time = Common.ConvertTime((DateTime)agenda["date"]);
                    // Speaker views get the raw start_time text; others get "@ " plus start_time
                    // or "Finished", depending on the date.
                    if(speakerRequest)
                    {
                        agendaItem.startTime = agenda["start_time"].ToString();
                    }
                    else
                    {
                        // Compared with midnight today: an item dated today at 10:00 shows "@ "
                        // plus start_time, while one dated yesterday, or exactly today at 00:00,
                        // shows "Finished".
                        if (time > DateTime.Today)
                        {
                            agendaItem.startTime = "@ " + agenda["start_time"].ToString();
                        }
                        else
                        {
                            agendaItem.startTime = "Finished"; 
                        }
                    }
                    agendaItem.date =time;
                    agendaItem.endDate = Common.ConvertDateTimeToString((DateTime)agenda["enddate"]);
                    agendaItem.endTime = agenda["end_time"].ToString();
                    agendaItem.room_name = agenda["room_name"].ToString();
                    agendaItem.speakersid = agenda["speakersid"].ToString();
                    agendaItem.title = agenda["title"].ToString();
                    agendaItem.agendaId = agenda.ObjectId;
                    // A missing is_qna_required means Q&A is on; when present,
                    // ToString().ToLower() turns a bool True into "true".
                    if (!agenda.ContainsKey("is_qna_required"))
                    {
                        agendaItem.isQnaRequire = "true";
                    }
                    else
                    {
                        agendaItem.isQnaRequire = agenda["is_qna_required"].ToString().ToLower();
                    }
                    agendaList.Add(agendaItem);
                }
                return agendaList;
            }
            catch (Exception ex)
            {
                // Errors are not logged; the caller gets whatever items were added before the
                // failure.
                return agendaList;
            }
        }

        /// <summary>
        /// Maps the Speakers rows of a conference to BQSpeaker, keeping every column as text,
        /// isKeynote included. A failure returns the speakers read so far.
        /// </summary>
        public async Task<List<BQSpeaker>> GetSpeakerListAsync(string conferenceId)
        {
            List<BQSpeaker> speakerList = new List<BQSpeaker>();
            try
            {
                var query = ParseObject.GetQuery("Speakers").WhereEqualTo("application_id", conferenceId);
                var speakerListQuery = await query.FindAsync();
                foreach (var speaker in speakerListQuery)
                {
                    BQSpeaker speakerItem = new BQSpeaker();
                    speakerItem.Name = speaker["Name"].ToString();
                    speakerItem.biography = speaker["biography"].ToString();
                    speakerItem.company_name = speaker["company_name"].ToString();
                    speakerItem.isKeynote = speaker["isKeynote"].ToString();
                    speakerItem.job_title = speaker["job_title"].ToString();
                    speakerItem.speaker_photo = speaker["speaker_photo"].ToString();
                    speakerItem.type = speaker["type"].ToString();
                    speakerItem.speakerId = speaker.ObjectId;
                    speakerList.Add(speakerItem);
                }
                return speakerList;
            }
            catch (Exception ex)
            {
                return speakerList;
            }
        }

        /// <summary>
        /// Lists the attachments of one agenda item from AgendaAttachments, matched on "agenda_id";
        /// a failure returns the documents read so far.
        /// </summary>
        public async Task<BQAgendaDocumentList> GetAgendaDocumentAsync(string agendaId)
        {
            BQAgendaDocumentList agendaDocumentList = new BQAgendaDocumentList();
            try
            {
                var query = ParseObject.GetQuery("AgendaAttachments").WhereEqualTo("agenda_id", agendaId);
                var agendaDocumentQuery = await query.FindAsync();
                foreach (var doc in agendaDocumentQuery)
                {
                    BQAgendaDocuments document = new BQAgendaDocuments();
                    document.document_description = doc["document_description"].ToString();
                    document.document_name = doc["document_name"].ToString();
                    document.document_url = doc["document_url"].ToString();
                    agendaDocumentList.Add(document);
                }
                return agendaDocumentList;
            }
            catch (Exception ex)
            {
                return agendaDocumentList;
            }
        }


        /// <summary>
        /// Saves one AgendaFeedback row and returns "Success" or the exception message.
        /// GetAgendaFeedbackListAsync reads back its "UserId" and "AgendaId" columns, so these keys
        /// must stay the same in both methods.
        /// </summary>
        public async Task<string> SaveAgendaFeedbackAsync(BQFeedbackAgenda agendaFeedback)
        {
            string message = "";
            try
            {
                // The collection initializer adds each key and value to the new ParseObject before
                // the save.
                var feedback = new ParseObject("AgendaFeedback")
                              {
                                  { "UserId",agendaFeedback.UserId},
                                  { "AgendaId",agendaFeedback.AgendaId},
                                  { "application_id",agendaFeedback.application_id},
                                  { "FeedbackText",agendaFeedback.FeedbackText},
                                  { "Rating",agendaFeedback.Rating}
                              };

                await feedback.SaveAsync();
                message = "Success";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Loads the questions of one agenda item, keeps only those with status "Approved", and
        /// fills like fields with defaults. The likes themselves are not read here;
        /// GetQuestionLikesAsync returns them separately.
        /// </summary>
        public async Task<ObservableCollection<BQQnA>> GetQuestionAnswersAsync(string agendaId)
        {
            ObservableCollection<BQQnA> qnaList = new ObservableCollection<BQQnA>();
            try
            {
                var query = ParseObject.GetQuery("QnADetails").WhereEqualTo("agenda_id", agendaId);
                var qnaQuery = await query.FindAsync();
                int i = 0;
                foreach (var qna in qnaQuery)
                {
                    // Rows with any other status are skipped, and a row with no "status" column
                    // throws, ending the loop.
                    if (qna["status"].ToString().Equals("Approved"))
                    {
                        BQQnA qnaItem = new BQQnA();
                        qnaItem.agenda_id = qna["agenda_id"].ToString();
                        qnaItem.question_Title = qna["question_Title"].ToString();
                        qnaItem.question_descp = qna["question_descp"].ToString();
                        qnaItem.question_id = qna.ObjectId;
                        qnaItem.user_id = qna["user_id"].ToString();
                        // id counts approved questions only: rows Approved, Pending, Approved get
                        // ids 0 and 1.
                        qnaItem.id = i;
                        // Like state starts as "LIKE" with no like row and a count of 0, since
                        // this method does not query QnALikes.
                        qnaItem.userLike = "LIKE";
                        qnaItem.likeCount = 0;
                        qnaItem.likeId = "";
                        qnaItem.questionDate = qna.CreatedAt.Value;
                        qnaItem.questionTime = Common.TimeAgo(qnaItem.questionDate);
                        qnaList.Add(qnaItem);
                        i++;
                    }
                }
                return qnaList;
            }
            catch (Exception ex)
            {
                return qnaList;
            }
        }

        /// <summary>
        /// Returns every QnALikes row of an application, each carrying its like value, question id
        /// and own object id, which UpdateQnALikeAsync needs in order to update it.
        /// </summary>
        public async Task<BQQnALikeList> GetQuestionLikesAsync(string applicationId)
        {
            BQQnALikeList qnaLikeList = new BQQnALikeList();
            try
            {
                var query = ParseObject.GetQuery("QnALikes").WhereEqualTo("application_id", applicationId);
                var qnaLikeQuery = await query.FindAsync();
                foreach (var qna in qnaLikeQuery)
                {
                    BQQnALikes qnaLikes = new BQQnALikes();
                    qnaLikes.user_id = qna["user_id"].ToString();
                    qnaLikes.like = qna["like"].ToString();
                    qnaLikes.qNa_id = qna["qNa_id"].ToString();
                    qnaLikes.likeId = qna.ObjectId;
                    qnaLikeList.Add(qnaLikes);
                }
                return qnaLikeList;
            }
            catch (Exception ex)
            {
                return qnaLikeList;
            }
        }

        /// <summary>
        /// Records a like on a question: with an empty likeId it creates a QnALikes row, otherwise
        /// it changes the "like" value of the existing row. It returns "Success" or the exception
        /// message.
        /// </summary>
        public async Task<string> UpdateQnALikeAsync(BQQnALikeUpdate qnaLikeUpdate)
        {
            string message = "";
            try
            {
                string like_Id = qnaLikeUpdate.likeId;
                // Only an empty string means "new"; a null likeId takes the update branch and its
                // lookup fails.
                if (like_Id == "")
                {
                    var qna = new ParseObject("QnALikes")
                              {
                                  { "user_id",qnaLikeUpdate.user_id},
                                  { "like",qnaLikeUpdate.like},
                                  { "qNa_id",qnaLikeUpdate.qNa_id},
                                  { "application_id",qnaLikeUpdate.application_id}
                              };

                    await qna.SaveAsync();
                    // The new id is written back, so a second call with the same object updates
                    // this row and does not insert another.
                    qnaLikeUpdate.likeId = qna.ObjectId;
                    message = "Success";
                }
                else
                {
                    // Looks the row up by objectId and changes only "like"; the other columns keep
                    // their first values.
                    var qna = await ParseObject.GetQuery("QnALikes").WhereEqualTo("objectId", like_Id).FirstAsync();
                    qna["like"] = qnaLikeUpdate.like;
                    await qna.SaveAsync();
                    message = "Success";
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Posts a question to QnADetails and returns "Success" or the exception message.
        /// </summary>
        public async Task<string> postQuestionAsync(BQQnA postQuestion)
        {
            string message = "";
            try
            {
                // Status is set to "Approved" at creation, so GetQuestionAnswersAsync lists the
                // question at once; application_id comes from Constants, not from postQuestion.
                var question = new ParseObject("QnADetails")
                              {
                                  { "user_id",postQuestion.user_id},
                                  { "question_descp",postQuestion.question_descp},
                                  { "question_Title",postQuestion.question_Title},
                                  { "agenda_id",postQuestion.agenda_id},
                                  { "status","Approved"},
                                  { "application_id",Constants.Parse_ConferenceID}
                              };

                await question.SaveAsync();
                message = "Success";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Builds the social feed for a conference in three passes: load the posts and attach the
        /// authors' names and images, then merge the likes, then attach each author's business
        /// area. Any failure returns the posts built so far.
        /// </summary>
        public async Task<ObservableCollection<BQSocialFeed>> getSocialFeed(string conferenceId)
        {
            ObservableCollection<BQSocialFeed> socialFeeds = new ObservableCollection<BQSocialFeed>();
            try
            {
                var query = ParseObject.GetQuery("SocialFeed").WhereEqualTo("application_id", conferenceId);
                var socialFeedQuery = await query.FindAsync();
                foreach (var feed in socialFeedQuery)
                {
                    BQSocialFeed socialFeed = new BQSocialFeed();
                    // socialFeed.user is written to without being created here, so BQSocialFeed
                    // must set it up in its constructor.
                    socialFeed.user.ID = feed["user_id"].ToString();
                    socialFeed.application_id = feed["application_id"].ToString();
                    socialFeed.feed_description = feed["feed_description"].ToString();
                    socialFeed.feed_img = feed["feed_img"].ToString();
                    socialFeed.user_img = "";
                    socialFeed.feed_id = feed.ObjectId;
                    socialFeed.date = feed.CreatedAt.Value;
                    socialFeed.strDateTime = socialFeed.TimeAgo(socialFeed.date);
                    // Name and image come from App.coreContext.searchList, which must already be
                    // loaded; if it is null, the exception ends the whole method.
                    getUserByUserId(socialFeed);
                    socialFeeds.Add(socialFeed);
                }


                // All like rows of the conference are fetched once and filtered in memory for each
                // post.
                var likesList = await getSocialFeedsLike(conferenceId);

                foreach (BQSocialFeed feed in socialFeeds)
                {
                        // Only the current user's like rows set the liked state; when there are
                        // several, the last one in the list wins.
                        foreach (BQSocialFeedLike l in likesList.Where(t => t.feed_id.Equals(feed.feed_id)
                            && t.user_id.Equals(Common.newUser.ID)))
                        {
                        feed.feedLike_id = l.feedLike_id;
                        feed.isCurrentUserLiked = l.isCurrentUserLiked;
                        feed.isLikeOrUnlike();
                        }
                        // The count covers like rows with value 1 from every user: rows A=1, B=0
                        // and the current user =1 give likes_count 2.
                        var likeList =  likesList.Where(t=>t.feed_id.Equals(feed.feed_id) && t.isCurrentUserLiked  == 1);
                        feed.likes_count = likeList.Count();
                }

                // Loads every user_functions row, with no user filter, to find each author's
                // business area.
                var userFunctions = await getAllUserFunction();
                foreach(BQSocialFeed feed in socialFeeds)
                {
                        // When an author has several function rows, the last one sets store; posts
                        // by authors with no row keep their default store.
                        foreach (BQUserFunction function in userFunctions.Where(t => t.UserID.Equals(feed.user.ID)))
                        {
                            feed.store = function.BusinessArea;
                        }
                }

                return socialFeeds;
            }
            catch (Exception ex)
            {
                return socialFeeds;
            }
        }

        /// <summary>
        /// Returns the business area and user id of every user_functions row, for getSocialFeed's
        /// author lookup. No limit is set, so only the server's default number of rows comes back.
        /// </summary>
        async Task<ObservableCollection<BQUserFunction>> getAllUserFunction()
        {
            ObservableCollection<BQUserFunction> userFunctions = new ObservableCollection<BQUserFunction>();
            try
            {
                var query = ParseObject.GetQuery("user_functions");
                var users = await query.FindAsync();
                foreach (var user in users)
                {
                    BQUserFunction userFunction = new BQUserFunction();
                    userFunction.BusinessArea = user["business_area"].ToString();
                    userFunction.UserID = user["user_id"].ToString();
                    userFunction.ID = user.ObjectId;
                    userFunctions.Add(userFunction);
                }

                return userFunctions;
            }
            catch (Exception ex)
            {
                return userFunctions;
            }
        }

        /// <summary>
        /// Loads up to 1000 SocialFeedLike rows of a conference; each carries a post id, a user id
        /// and a like value, which getSocialFeed uses for counts and the current user's state.
        /// </summary>
        public async Task<ObservableCollection<BQSocialFeedLike>> getSocialFeedsLike(string conferenceId)
        {
            ObservableCollection<BQSocialFeedLike> socialFeedLikes = new ObservableCollection<BQSocialFeedLike>();
            try
            {
                // The descending sort decides which of a user's several rows comes last and
                // therefore wins in getSocialFeed.
                var query = ParseObject.GetQuery("SocialFeedLike").WhereEqualTo("application_id", conferenceId).OrderByDescending("CreatedAt").Limit(1000);
                var socialFeedQuery = await query.FindAsync();
                foreach (var feed in socialFeedQuery)
                {
                    BQSocialFeedLike socialFeed = new BQSocialFeedLike();
                    socialFeed.user_id = feed["user_id"].ToString();
                    socialFeed.application_id = feed["application_id"].ToString();
                    socialFeed.feed_id = feed["feed_id"].ToString();
                    socialFeed.feedLike_id = feed.ObjectId;
                    // The stored like value is parsed as an integer through its text; a value that
                    // is not numeric throws and returns the rows read so far.
                    socialFeed.isCurrentUserLiked = Convert.ToInt32(feed["like"].ToString());
                    socialFeedLikes.Add(socialFeed);
                }
                return socialFeedLikes;
            }
            catch (Exception ex)
            {
                return socialFeedLikes;
            }
        }

        /// <summary>
        /// Copies the author's name, email and image onto a feed post by matching the post's user
        /// id against searchUserId in the shared search list. With no match the post keeps its
        /// defaults.
        /// </summary>
        public void getUserByUserId(BQSocialFeed socialFeed)
        {
            // Reads the app-wide search list from App.coreContext; this method does not load it
            // itself.
            BQSearchList searchList = App.coreContext.searchList;
            BQUser user = socialFeed.user;
            // Every match is applied in turn, so the last match sets the final values.
            foreach(BQSearch search in searchList.searchList.Where(t=>t.searchUserId.Equals(socialFeed.user.ID)))
            {
                user.Name = search.fullName;
                user.Email = search.emailId;
                socialFeed.userName = search.fullName;
                // Only a null imageUrl gets the placeholder; an empty string, which
                // getUserPortrait stores for users with no portrait, is kept as it is.
                if (search.imageUrl!=null)
                {
                    socialFeed.user_img = search.imageUrl;
                }else
                {
                    socialFeed.user_img = "placeholdercontact.png";
                }
            }
        }


        /// <summary>
        /// Saves a new social feed post, first uploading the optional image so that its URL can be
        /// stored with the post. It returns "Success" or the exception message and writes the new
        /// post's id back.
        /// </summary>
        public async Task<string> postSocialFeed(BQSocialFeed socialFeed)
        {
            string message = "";
            try
            {
                ParseObject socialFeedObj = new ParseObject("SocialFeed");
                socialFeedObj["user_id"] = socialFeed.user.ID;
                socialFeedObj["application_id"] = socialFeed.user.ApplicationID;
                socialFeedObj["feed_description"] = socialFeed.feed_description;
                // Posts without an image store "" so that readers always find the column.
                socialFeedObj["feed_img"] = "";
                if (socialFeed.imageByte != null)
                {
                    // The image bytes are saved as a file before the post, because the post stores
                    // the file's absolute URL, not the file.
                    ParseFile imageFile = new ParseFile("userimage.png",socialFeed.imageByte);
                    await imageFile.SaveAsync();
                    if (imageFile == null)
                        socialFeedObj["feed_img"] = "";
                    else
                        socialFeedObj["feed_img"] = imageFile.Url.AbsoluteUri;
                }
                // If the image upload throws, this save never runs and no post is created.
                await socialFeedObj.SaveAsync();
                socialFeed.feed_id = socialFeedObj.ObjectId;
                message = "Success";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Creates or updates the current user's like row for a post, the same create-or-update
        /// pattern as UpdateQnALikeAsync. It returns "Success" or the exception message.
        /// </summary>
        public async Task<string> postAndUpdateSocialFeed(BQSocialFeed socialFeed)
        {
            string message = "";
            try
            {
                string feedLike_id = socialFeed.feedLike_id;
                // Only "" means no like row yet; getSocialFeed sets feedLike_id only when it finds
                // one of the current user's rows.
                if (feedLike_id == "")
                {
                    ParseObject socialFeedObj = new ParseObject("SocialFeedLike");
                    socialFeedObj["user_id"] = Common.newUser.ID;
                    // The user and application come from Common.newUser and Constants, not from
                    // the post object.
                    socialFeedObj["application_id"] = Constants.Parse_ConferenceID;
                    socialFeedObj["feed_id"] = socialFeed.feed_id;
                    socialFeedObj["like"] = socialFeed.isCurrentUserLiked;
                    await socialFeedObj.SaveAsync();
                    // Storing the new id means the next toggle on this post updates this row
                    // rather than adding another.
                    socialFeed.feedLike_id = socialFeedObj.ObjectId;
                    message = "Success";
                }
                else
                {
                    // Fetches the existing row by objectId and changes only its "like" value.
                    var socialFeed_Like = await ParseObject.GetQuery("SocialFeedLike").WhereEqualTo("objectId", feedLike_id).FirstAsync();
                    socialFeed_Like["like"] = socialFeed.isCurrentUserLiked;
                    await socialFeed_Like.SaveAsync();
                    message = "Success";

                }

            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Loads the questions and five answer options of one competition; a failure returns the
        /// questions read so far.
        /// </summary>
        public async Task<List<BQCompetationQuestion>> GetCompetitionQuestionListAsync(string competitionId)
        {
            List<BQCompetationQuestion> questionAnsList = new List<BQCompetationQuestion>();
            try
            {
                var questions = await ParseObject.GetQuery("CompetitionQuestions").WhereEqualTo("competition_id", competitionId).FindAsync();

                foreach(var q in questions)
                {
                    BQCompetationQuestion question = new BQCompetationQuestion();
                    question.competitionQuestion = q["competition_question"].ToString();
                    question.applicationId = q["application_id"].ToString();
                    question.CompetitionId = q["competition_id"].ToString();
                    question.ansOption1 = q["ans_option1"].ToString();
                    question.ansOption2 = q["ans_option2"].ToString();
                    question.ansOption3 = q["ans_option3"].ToString();
                    question.ansOption4 = q["ans_option4"].ToString();
                    question.ansOption5 = q["ans_option5"].ToString();
                    question.objectId = q.ObjectId;
                    questionAnsList.Add(question);
                }
                return questionAnsList;
            }
            catch (Exception ex)
            {
                return questionAnsList;
            }
        }

        /// <summary>
        /// Stores one competition answer row and returns "Success" or the exception message.
        /// IsAlreadyAnsweredAsync and IsAlreadyAnsweredAsyncNew read "answerSeleted" and
        /// "competition_questionId", so these keys must match theirs.
        /// </summary>
        public async Task<string> submitAnswerAsync(BQSubmitAnswer answer)
        {
            string message = "";
            try
            {
                var submitans = new ParseObject("CompetitionQuestionsAnswer")
                              {
                                  { "application_id",answer.applicationId},
                                  { "competition_questionId",answer.CompetitionQuestionId},
                                  { "answerSeleted",answer.AnswerSeleted},
                                  { "user_id",answer.UserId}
                              };
                await submitans.SaveAsync();
                message = "Success";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }


        /// <summary>
        /// Returns the selected answer from the user's competition answer rows, or "" when there
        /// are none or the query fails.
        /// </summary>
        public async Task<string> IsAlreadyAnsweredAsync(string userId)
        {
            string result = "";
            try
            {
                var competition = await ParseObject.GetQuery("CompetitionQuestionsAnswer").WhereEqualTo("user_id", userId).FindAsync();
                if (competition.Count() > 0)
                {
                    foreach (var q in competition)
                    {
                        // Each row overwrites the result, so with several answers the last row
                        // read is returned.
                        result = q["answerSeleted"].ToString();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                return result;
            }
        }

        /// <summary>
        /// Returns at most three floor plans of an application; their description is always the
        /// fixed text "Floor Description".
        /// </summary>
        public async Task<List<BQAbout>> GetAboutFloorPlanAsync(string applicationId)
        {
            List<BQAbout> aboutFloorPlanList = new List<BQAbout>();
            try
            {
                var plans = await ParseObject.GetQuery("FloorPlans").WhereEqualTo("application_id", applicationId).FindAsync();

                int planNumber = 1;
                foreach (var plan in plans)
                {
                    BQAbout aboutPlan = new BQAbout();
                    // The check runs before the row is read, so with five plans the first three
                    // are added and the loop stops at the fourth.
                    if (planNumber > 3)
                    {
                        break;
                    }
                    aboutPlan.floor_name = plan["floor_name"].ToString();
                    aboutPlan.floor_img = plan["floor_img"].ToString();
                    aboutPlan.floor_description = "Floor Description";
                    aboutFloorPlanList.Add(aboutPlan);
                    planNumber++;
                }
                return aboutFloorPlanList;
            }
            catch (Exception ex)
            {
                return aboutFloorPlanList;
            }
        }

        /// <summary>
        /// Returns a BQAbout with the AboutUs content of an application; it is never null, and
        /// about_content stays unset when no row matches.
        /// </summary>
        public async Task<BQAbout> GetAboutConferenceAsync(string applicationId)
        {
            BQAbout aboutconference = new BQAbout();
            try
            {
                var detailsQuery = await ParseObject.GetQuery("AboutUs").WhereEqualTo("application_id", applicationId).FindAsync();
                foreach (var abount in detailsQuery)
                {
                    // With several rows the last one's content is kept.
                    aboutconference.about_content = abount["content"].ToString();
                }
                return aboutconference;
            }
            catch (Exception ex)
            {
                return aboutconference;
            }
        }

        /// <summary>
        /// Lists the QR URLs this user has scanned, as saved by sendQRScannerUrlAsync; a failure
        /// returns the entries read so far.
        /// </summary>
        public async Task<List<BQScannedUrl>> GetPreviousScanListAsync(string userId)
        {
            List<BQScannedUrl> scannedUrlList = new List<BQScannedUrl>();
            try
            {
                var results = await ParseObject.GetQuery("QRScan").WhereEqualTo("user_id", userId).FindAsync();
                foreach (ParseObject obj in results)
                {
                    BQScannedUrl scnUrl = new BQScannedUrl();
                    scnUrl.applicationId = obj["application_id"].ToString();
                    scnUrl.scanUrl = obj["scan_url"].ToString();
                    scnUrl.userId = obj["user_id"].ToString();
                    scannedUrlList.Add(scnUrl);
                }
                return scannedUrlList;
            }
            catch (Exception ex)
            {
                return scannedUrlList;
            }
        }

        /// <summary>
        /// Saves one scanned URL as a QRScan row and returns "Success" or the exception message.
        /// </summary>
        public async Task<string> sendQRScannerUrlAsync(BQScannedUrl url)
        {
            string message = "";
            try
            {
                var scanUrl = new ParseObject("QRScan")
                              {
                                  { "application_id",url.applicationId},
                                  { "scan_url",url.scanUrl},
                                  { "user_id",url.userId}
                              };

                await scanUrl.SaveAsync();
                message = "Success";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Returns the in-app alerts for the user's group or "All", leaving out those already
        /// marked delivered for this user once any delivery status exists. With no accommodation on
        /// Common.newUser, or on failure, it returns an empty list.
        /// </summary>
        public async Task<ObservableCollection<BQPushMessage>> GetPushMessages(string applicationId)
        {
            ObservableCollection<BQPushMessage> pushMessageList = new ObservableCollection<BQPushMessage>();
            ObservableCollection<BQPushMessage> newPushMessageList = new ObservableCollection<BQPushMessage>();
            // The group filter below needs the accommodation, so without it no query is made.
            if (Common.newUser.userAccomodation != null)
            {
                try
                {
                    // Same group rule as the agenda: alerts marked with the user's group or "All".
                    string[] groups = { Common.newUser.userAccomodation.group, "All" };
                    var query =  ParseObject.GetQuery("InAppAlerts").WhereEqualTo("application_id", applicationId).WhereContainedIn("group", groups);
                    var inAppAlerts = await query.FindAsync();
                    foreach (var alert in inAppAlerts)
                    {
                        BQPushMessage pushMessage = new BQPushMessage();
                        pushMessage.message = alert["message"].ToString();
                        pushMessage.messageId = alert.ObjectId;
                        pushMessage.applicationId = alert["application_id"].ToString();
                        pushMessageList.Add(pushMessage);
                    }



                    // Delivery rows belong to the current user, so the merge below reflects only
                    // that user's state.
                    var deliveredMsg = await getPushMessageDeliveredStatus(applicationId);

                    // Each alert takes isMessageDelivered and message_user_Id from the status row
                    // with the same alert id; alerts with no status row keep their defaults.
                    foreach(BQPushMessage message in pushMessageList)
                    {
                        foreach (BQPushMessage deliveryStatus in deliveredMsg)
                        {
                            if(deliveryStatus.messageId.Equals(message.messageId))
                            {
                                message.isMessageDelivered = deliveryStatus.isMessageDelivered;
                                message.message_user_Id = deliveryStatus.message_user_Id;
                            }
                        }
                    }

                    // With statuses A=1 for alerts A, B and C, A is dropped, and B and C are kept
                    // if their unmatched isMessageDelivered is 0.
                    if (deliveredMsg.Count > 0)
                    { 
                        foreach (BQPushMessage pm in pushMessageList)
                        {
                            if(pm.isMessageDelivered == 0)
                            {
                                newPushMessageList.Add(pm);
                            }
                        }

                        return newPushMessageList;
                    }
                    else
                    {
                        // No status rows at all means nothing has been marked delivered, so every
                        // alert is returned.
                        return pushMessageList;
                    }
                }
                catch (Exception ex)
                {
                    return newPushMessageList;
                }
            }
            else
            {
                return newPushMessageList;
            }
        }

        /// <summary>
        /// Reads the current user's AlertDeliverStatus rows as BQPushMessage entries holding the
        /// alert id, the delivered flag and the user id; a failure returns the rows read so far.
        /// </summary>
        public async Task<ObservableCollection<BQPushMessage>> getPushMessageDeliveredStatus(string applicationId)
        {
            ObservableCollection<BQPushMessage> pushMessageList = new ObservableCollection<BQPushMessage>();
            try
            {
                ParseQuery<ParseObject> query = ParseObject.GetQuery("AlertDeliverStatus").WhereEqualTo("user_id", Common.newUser.ID);
                // An Or over a one-element list returns the same rows as the single query.
                var AlertDeliverStatus = await ParseQuery<ParseObject>.Or(new List<ParseQuery<ParseObject>> { query }).FindAsync();
                foreach (var alert in AlertDeliverStatus)
                {
                    BQPushMessage pushMessage = new BQPushMessage();
                    // is_delivered is turned into an int, which GetPushMessages compares with 0.
                    pushMessage.isMessageDelivered = System.Convert.ToInt32(alert["is_delivered"]);
                    pushMessage.messageId = alert["alert_id"].ToString();
                    pushMessage.applicationId = alert["application_id"].ToString();
                    pushMessage.message_user_Id = alert["user_id"].ToString();
                    pushMessageList.Add(pushMessage);
                }
                return pushMessageList;
            }
            catch (Exception ex)
            {
                return pushMessageList;
            }
        }

        /// <summary>
        /// Records that an alert reached the user by adding an AlertDeliverStatus row, unless the
        /// current user already has a row for that alert id. It always returns "", even on failure.
        /// </summary>
        public async Task<string> postPushMessageDeliveredStatus(BQPushMessage message)
        {
            try
            {
                var alertDeliverStatus = await ParseObject.GetQuery("AlertDeliverStatus").WhereEqualTo("user_id", Common.newUser.ID).FindAsync();
                // The current user's status rows are filtered in memory by alert id.
                var msgList = alertDeliverStatus.Where(t => t["alert_id"].Equals(message.messageId));
                if(msgList!= null)
                {
                    // An existing row is left as it is, so a second call for the same alert
                    // neither adds a row nor changes is_delivered.
                    if(msgList.Count() == 0)
                    {
                        var alStatus = new ParseObject("AlertDeliverStatus")
                                      {
                                          { "user_id",message.message_user_Id},
                                          { "application_id",message.applicationId},
                                          { "alert_id",message.messageId},
                                          { "is_delivered",message.isMessageDelivered}
                                      };

                        await alStatus.SaveAsync();
                    }
                }
                else
                {
                    var alStatus = new ParseObject("AlertDeliverStatus")
                                  {
                                      { "user_id",message.message_user_Id},
                                      { "application_id",message.applicationId},
                                      { "alert_id",message.messageId},
                                      { "is_delivered",message.isMessageDelivered}
                                  };

                    await alStatus.SaveAsync();
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Lists who gave feedback on which agenda item for a conference; only UserId and AgendaId
        /// are copied, not the text or the rating.
        /// </summary>
        public async Task<List<BQFeedbackAgenda>> GetAgendaFeedbackListAsync(string conferenceId)
        {
            List<BQFeedbackAgenda> feedbackList = new List<BQFeedbackAgenda>();
            try
            {
                var feedbackQuery = await ParseObject.GetQuery("AgendaFeedback").WhereEqualTo("application_id", conferenceId).FindAsync();
                foreach (var feedbackObj in feedbackQuery)
                {
                    BQFeedbackAgenda feedback = new BQFeedbackAgenda();
                    feedback.UserId = feedbackObj["UserId"].ToString();
                    feedback.AgendaId = feedbackObj["AgendaId"].ToString();
                    feedbackList.Add(feedback);
                }
                return feedbackList;
            }
            catch (Exception ex)
            {
                return feedbackList;
            }
        }

        /// <summary>
        /// Builds a fresh search list from every user_informations row, holding each user's id and
        /// portrait URL ("" when no portrait). A failure returns the entries read so far.
        /// </summary>
        public async Task<BQSearchList> getUserPortrait(BQSearchList searchlist)
        {
            BQSearchList searchList = new BQSearchList();
            try
            {
                var userInformations = await ParseObject.GetQuery("user_informations").FindAsync();


                foreach (var userInfo in userInformations)
                {
                    BQSearch search = new BQSearch();
                    // A null portrait file becomes "" here, so getUserByUserId keeps "" and does
                    // not use its placeholder.
                    ParseFile file = userInfo.Get<ParseFile>("user_portrait");
                    if (file == null)
                        search.imageUrl = "";
                    else
                        search.imageUrl = file.Url.ToString();
                    // searchUserId is the key getUserByUserId matches against a post's user id.
                    search.searchUserId = userInfo["user_id"].ToString();
                    searchList.Add(search);
                }
                return searchList;
            }
            catch (Exception ex)
            {
                return searchList;
            }

        }

        /// <summary>
        /// Returns every competition answer row of a user as a list, one entry per answered
        /// question, unlike IsAlreadyAnsweredAsync, which keeps only the last answer.
        /// </summary>
        public async Task<List<BQUserCompetitionAns>> IsAlreadyAnsweredAsyncNew(string userId)
        {


            List<BQUserCompetitionAns> answerList = new List<BQUserCompetitionAns>();

            try
            {
                var competition = await ParseObject.GetQuery("CompetitionQuestionsAnswer").WhereEqualTo("user_id", userId).FindAsync();

                foreach (var q in competition)
                {
                    BQUserCompetitionAns competitionAns = new BQUserCompetitionAns();
                    competitionAns.objectId = q.ObjectId;
                    competitionAns.applicationId = q["application_id"].ToString();
                    competitionAns.CompetionsQestionId = q["competition_questionId"].ToString();
                    competitionAns.userId = q["user_id"].ToString();
                    competitionAns.answerSelected = q["answerSeleted"].ToString();
                    answerList.Add(competitionAns);
                }
                return answerList;
            }
            catch (Exception ex)
            {
                return answerList;
            }
        }
    }
}
