/*
 * Sends email through the Mandrill messages/send.json endpoint and manages users through the Parse
 * server's REST API, all as static calls whose only shared state is Constants and the search list
 * that SearchUser writes. Every method builds its own HttpClient and HttpRequestMessage,
 * serializes an anonymous object with Json.NET as the UTF-8 JSON body, and awaits SendAsync. Each
 * result is either the raw HttpResponseMessage boxed as object or that response's ToString() text.
 * A non-success HTTP status therefore comes back as an ordinary result, and only network-level
 * failures throw.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Security.Cryptography.X509Certificates;
 

namespace MultiEventsApp.Helpers
{
    public static class RestApi
    {
        /// <summary>
        /// Two settable lower-case properties, name and email, in the shape of a JSON user record.
        /// </summary>
        public class UserClass
        {
            public string name
            {
                get;
                set;
            }
            public string email
            {
                get;
                set;
            }

        }


        /// <summary>
        /// Sends the fixed welcome message to one recipient, where only to_email and to_email_name
        /// vary; the Task result is the HttpResponseMessage typed as object, so callers must cast
        /// it to read the status code.
        /// </summary>
        public async static Task<object> SendWelcomeEmail(string to_email, string to_email_name)
        {
            using (HttpClient _WebClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.Mandrill_ApiUrl + "/messages/send.json");
                List<BQEmailRecipient> tolist = new List<BQEmailRecipient>();
                // In Mandrill's recipient list, type "to" makes the address a direct recipient
                // rather than cc or bcc.
                tolist.Add(new BQEmailRecipient { email = to_email, name = to_email_name, type = "to" });
                // Mandrill reads the API key from the JSON body, not from a header; html and text
                // are both sent so that mail clients which do not render HTML show the plain line
                // instead.
                var requestContent = JsonConvert.SerializeObject(new { key = Constants.Mandrill_Key, message = new { html = "<!DOCTYPE HTML><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0\"/><title>Contoso</title><style type=\"text/css\" >*{outline:0px !important;}img{border:0px;font-size:10px}p{padding: 0px 9% 3px; line-height: 1.5; opacity: 0.8;}</style></head><body style=\"margin:0px;padding:0px;font-family: Arial, Helvetica, sans-serif; font-size: 1.066em; color:#3c3c3c;\"><table style=\"max-width:600px; margin:0 auto; padding:0; border:collapse;border:none; background:#ededed;\" cellspacing=\"0\" cellpadding=\"0\"> <tr style=\"background:#3c3c3c\" ><td align=\"center\" style=\"\"><img width=\"75\" height=\"77\" src=\"http://stg.garvirix.example/events/images/logo.png\" alt=\"logo\" style=\"margin:14px auto; vertical-align:middle;\"/></td></tr><tr style=\"\"><td align=\"center\" style=\"padding:50px 0px; with:100%;\"><div style=\"max-width:350px; margin:0 auto;\"><img src=\"http://stg.garvirix.example/events/images/img1.png\" alt=\"Shaping our brighter future\" style=\"width:100%; margin:20px auto 0px;\"/></div></td></tr><tr><td align=\"center\" style=\"\"><h2 style=\"font-size:1.55em; line-height:1.3; margin:10px 6% 47px; opacity: 1;\">Congratulations! You have successfully registered for the Contoso Conference. </h2> <p>We will be sending a push notification to your device when your accommodation has been confirmed.<p><p>If you don’t hear anything, please check back regularly to see any updates.</p></td></tr><tr><td style=\"height:70px\"></td></tr></table> </body></html>",
                                                                           text = "Hi, Welcome to Contoso Events App. Regards, Contoso",
                                                                           subject = "Welcome to Contoso Business Conference",
                                                                           from_email = Constants.Mandrill_FromEmail,
                                                                           from_name = Constants.Mandrill_FromEmailName,
                                                                           to = tolist
                } });
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                // With CancellationToken.None the call waits until it finishes or until
                // HttpClient's own timeout, which is 100 seconds by default.
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                return response;
            }
        }

        /// <summary>
        /// Same request as SendWelcomeEmail, except that to_email and temp_password are
        /// concatenated as given into both the HTML body and the plain text, so the password
        /// travels in the message itself.
        /// </summary>
        public async static Task<object> SendTemporaryPasswordEmail(string to_email, string to_email_name, string temp_password)
        {
            using (HttpClient _WebClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.Mandrill_ApiUrl + "/messages/send.json");
                List<BQEmailRecipient> tolist = new List<BQEmailRecipient>();
                tolist.Add(new BQEmailRecipient { email = to_email, name = to_email_name, type = "to" });
                var requestContent = JsonConvert.SerializeObject(new { key = Constants.Mandrill_Key, message = new { html = "<!DOCTYPE HTML><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0\"/><title>Contoso</title><style type=\"text/css\" >*{outline:0px !important;}img{border:0px;font-size:10px}p{padding: 0px 10% 3px; line-height: 1.5; opacity: 0.8;}</style></head><body style=\"margin:0px;padding:0px;font-family: Arial, Helvetica, sans-serif; font-size: 1.066em; color:#3c3c3c; height:100%\"><table style=\"max-width:600px; margin:0 auto; padding:0; border:collapse;border:none; background:#ededed;\" cellspacing=\"0\" cellpadding=\"0\"> <tr style=\"background:#3c3c3c\" ><td align=\"center\" style=\"height:70px\"><img width=\"75\" height=\"77\" src=\"http://stg.garvirix.example/events/images/logo.png\" alt=\"logo\" style=\"margin:14px auto; vertical-align:middle;\"/></td></tr><tr><td align=\"center\" style=\"\"><h2 style=\"font-size:1.55em; line-height:1.3; margin:70px 6% 47px; opacity: 1;\">Your temporary password</h2> <p style=\"padding:0px 7% 0px\">Please use this password with your email address <strong>" + to_email + "</strong> to log in to your account.<p><p style=\"color:#ff6600;\"><strong>" + temp_password + "</strong></p><p>Once you have logged in you will be required to update your password to something more memorable.</p><p>If you still can not log in to your account please send an email to <a href=\"#\" mailto=\"communications@contoso.example\" style=\"text-decoration:none; color:#3c3c3c;\"><span style=\"\"><strong>communications@contoso.example</strong></span></a></p></td></tr><tr><td style=\"height:120px\"></td></tr></table> </body></html>",
                                                                           text = "Hi, Your Temporary Password is " + temp_password + ". Regards, Contoso",
                                                                           subject = "Contoso Business Conference - Temporary Password",
                                                                           from_email = Constants.Mandrill_FromEmail,
                                                                           from_name = Constants.Mandrill_FromEmailName,
                                                                           to = tolist
                } });
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                return response;
            }
        }


        /// <summary>
        /// Sent with the signed-in user's session, so the server changes only that user's own password.
        /// </summary>
        public async static Task<String> ChangeParseUserPassword(String userID, String newPassword, String sessionToken)
        {
            String strResult = "";
            using (HttpClient _WebClient = new HttpClient())
            {
                // A PUT to users/{objectId} updates only the fields present in the body, here just
                // password, and leaves the rest of the user record as it was.
                var request = new HttpRequestMessage(HttpMethod.Put, Constants.Parse_ServerURL + "users/" + userID);
                request.Headers.Add("X-Parse-Application-Id", Constants.Parse_ApplicationId);
                request.Headers.Add("X-Parse-REST-API-Key", Constants.Parse_RestKey);
                request.Headers.Add("X-Parse-Session-Token", sessionToken);
                var requestContent = JsonConvert.SerializeObject(new { password = newPassword });
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                // This is HttpResponseMessage.ToString(), a text summary beginning like
                // "StatusCode: 200, ReasonPhrase: 'OK'" and followed by headers, not the response
                // body; callers can tell success only by reading the status in that text.
                strResult = response.ToString();

            }
            return strResult;
        }

        /// <summary>
        /// Uses the master key rather than a session token, so it can rewrite any user's password
        /// without that user being signed in.
        /// </summary>
        public async static Task<String> SetParseUserTempPassword(String userID, String tempPassword)
        {
            String strResult = "";
            using (HttpClient _WebClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Put, Constants.Parse_ServerURL + "users/" + userID);
                request.Headers.Add("X-Parse-Application-Id", Constants.Parse_ApplicationId);
                request.Headers.Add("X-Parse-Master-Key", Constants.Parse_MasterKey);
                // A temporary password becomes the account's password, so the server checks it at login;
                // the field only marks it as temporary, and "" clears the mark.
                var requestContent = tempPassword == "" ? JsonConvert.SerializeObject(new { temporary_password = "" }) : JsonConvert.SerializeObject(new { password = tempPassword, temporary_password = "true" });
                // For tempPassword "k4Q9" the body is
                // {"password":"k4Q9","temporary_password":"true"}; for "" it is
                // {"temporary_password":""} and the password stays as it was; the flag is the
                // string "true", not a JSON boolean.
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                // As in ChangeParseUserPassword, only the response's summary text is returned.
                strResult = response.ToString();

            }
            return strResult;
        }



        /// <summary>
        /// Loads the registered attendees, with their portraits, into App.coreContext.searchList;
        /// the search page filters them by the text typed there.
        /// </summary>
        public async static Task<BQSearchList> SearchUser(String searchText)
        {
            BQSearchList searchList = new BQSearchList();
            using (HttpClient _WebClient = new HttpClient())
            {
                // Parse returns at most limit objects per query, so only the first 1000 users are
                // loaded and no further pages are requested.
                var request = new HttpRequestMessage(HttpMethod.Get, Constants.Parse_ServerURL + "users?limit=1000");
                request.Headers.Add("X-Parse-Application-Id", Constants.Parse_ApplicationId);
                // The master key lets the query read every user regardless of per-object access
                // rules.
                request.Headers.Add("X-Parse-Master-Key", Constants.Parse_MasterKey);
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);
                // The user objects are the entries of the top-level "results" array in the JSON
                // reply.
                var users = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["results"];

                // Portraits come from one call made before the loop and are matched to users by id
                // below, instead of one request per user.
                BQSearchList portraits = await App.ParseApiManagerObject.getUserPortrait(searchList);
                foreach (var user in users)
                {
                    BQSearch search = new BQSearch();
                    // JSON fields are joined as strings and a missing field adds nothing, so name
                    // "Sam" with no lastName gives "Sam " and Trim makes it "Sam".
                    search.fullName = (user["name"] + " " + user["lastName"]).Trim();
                    search.emailId = (String)user["email"];
                    search.searchUserId = (String)user["objectId"];
                    // List.Find gives the first entry with the same id, or null when the user has
                    // no portrait, which leaves imageUrl as an empty string.
                    BQSearch portrait = portraits.searchList.Find(p => p.searchUserId == search.searchUserId);
                    search.imageUrl = portrait == null ? "" : portrait.imageUrl;
                    searchList.Add(search);
                }
            }
            // Each call replaces the shared list in App.coreContext rather than adding to it.
            App.coreContext.searchList = searchList;
            return searchList;
        }

        /// <summary>
        /// Emails one attendee the sharer's name, email, job title, area and either division or
        /// function; the message still comes from the app's configured sender, and from_name and
        /// from_email appear only in the body.
        /// </summary>
        public async static Task<object> EmailContactDetails(string to_email, string to_email_name, string from_name, string from_email, string job_title, string division, string function, string area)
        {
            using (HttpClient _WebClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.Mandrill_ApiUrl + "/messages/send.json");
                List<BQEmailRecipient> tolist = new List<BQEmailRecipient>();
                tolist.Add(new BQEmailRecipient { email = to_email, name = to_email_name, type = "to" });

                String html = "";
                String text = "";
                // An empty function selects the Division line; any other value prints a Function
                // line in its place and the division argument goes unused, e.g. function "Sales"
                // gives "Job Title: ..., Function: Sales, Area: ...".
                if (function == "")
                {
                    html = "Hi,<br><br>" + from_name + " would like to share their personal details with you.<br><br>Name: " + from_name + ",<br>Email: " + from_email + ",<br>Job Title: " + job_title + ",<br>Division: " + division + ",<br>Area: " + area + "<br><br>Regards,<br>Contoso";
                    text = "Hi, " + from_name + " would like to share their personal details with you. Name: " + from_name + ", Email: " + from_email + ", Job Title: " + job_title + ", Division: " + division + ", Area: " + area + " Regards, Contoso";
                }
                else
                {
                    html = "Hi,<br><br>" + from_name + " would like to share their personal details with you.<br><br>Name: " + from_name + ",<br>Email: " + from_email + ",<br>Job Title: " + job_title + ",<br>Function: " + function + ",<br>Area: " + area + "<br><br>Regards,<br>Contoso";
                    text = "Hi, " + from_name + " would like to share their personal details with you. Name: " + from_name + ", Email: " + from_email + ", Job Title: " + job_title + ", Function: " + function + ", Area: " + area + " Regards, Contoso";

                }
                // The subject is the same for every contact share; to_email_name names the
                // recipient only in Mandrill's recipient list, not in the body text.
                var requestContent = JsonConvert.SerializeObject(new { key = Constants.Mandrill_Key, message = new { html = html, text = text, subject = "Contoso Business Conference - Contact Share", from_email = Constants.Mandrill_FromEmail, from_name = Constants.Mandrill_FromEmailName, to = tolist
                } });
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                return response;
            }
        }

        /// <summary>
        /// Emails one recipient a link to an agenda item's files; file_url goes into the body as
        /// plain text, not as an anchor, and agenda_name "Keynote" gives a subject ending " -
        /// Keynote: Downloadable Content".
        /// </summary>
        public async static Task<object> EmailFileDetails(string to_email, string to_email_name, string file_url, string agenda_name)
        {
            using (HttpClient _WebClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.Mandrill_ApiUrl + "/messages/send.json");
                List<BQEmailRecipient> tolist = new List<BQEmailRecipient>();
                tolist.Add(new BQEmailRecipient { email = to_email, name = to_email_name, type = "to" });

                var requestContent = JsonConvert.SerializeObject(new
                {
                    key = Constants.Mandrill_Key,
                    message = new
                    {
                        html = "Hi " + to_email_name + ",<br><br> Please download the contents for " + agenda_name + " from the following url:<br><br>" + file_url + "<br><br>Regards,<br>Contoso",
                        text = "Hi " + to_email_name + ", Please download the contents for " + agenda_name + " from the following url: " + file_url + " Regards, Contoso",
                        subject = "Contoso Business Conference - " + agenda_name + ": Downloadable Content",
                        from_email = Constants.Mandrill_FromEmail,
                        from_name = Constants.Mandrill_FromEmailName,
                        to = tolist
                    }
                });
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
                var response = await _WebClient.SendAsync(request, System.Threading.CancellationToken.None);

                return response;
            }
        }


    }
}
