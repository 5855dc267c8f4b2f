// Stands in for the Parse .NET SDK: ParseUser, sign-up, log-in and the signed-in user kept across launches.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        const string CurrentUserFile = "parse_current_user.json";

        static ParseUser currentUser;
        internal static bool currentUserLoaded;

        public ParseUser() : base("_User")
        {
        }

        public string Username
        {
            get { return Get<string>("username"); }
            set { this["username"] = value; }
        }

        public string Email
        {
            get { return Get<string>("email"); }
            set { this["email"] = value; }
        }

        public string Password
        {
            private get { return Get<string>("password"); }
            set { this["password"] = value; }
        }

        public string SessionToken { get; private set; }

        public static ParseQuery<ParseUser> Query
        {
            get { return new ParseQuery<ParseUser>("_User"); }
        }

        // Read from the app data folder the first time it is asked for, as the SDK does on a new launch.
        public static ParseUser CurrentUser
        {
            get
            {
                if (!currentUserLoaded)
                {
                    currentUserLoaded = true;
                    currentUser = null;
                    string path = ParseClient.DataPath(CurrentUserFile);
                    if (File.Exists(path))
                    {
                        var user = new ParseUser();
                        user.Merge((JsonObject)JsonNode.Parse(File.ReadAllText(path)));
                        currentUser = user;
                    }
                }
                return currentUser;
            }
        }

        public async Task SignUpAsync()
        {
            if (string.IsNullOrEmpty(Username))
                throw new InvalidOperationException("Cannot sign up user with an empty name.");
            if (string.IsNullOrEmpty(Password))
                throw new InvalidOperationException("Cannot sign up user with an empty password.");
            if (ObjectId != null)
                throw new InvalidOperationException("Cannot sign up a user that already exists.");
            var body = ToJson();
            Merge(await ParseClient.RequestAsync(HttpMethod.Post, "users", body, false));
            Remove("password");
            SetCurrentUser(this);
        }

        // A failed log-in throws and leaves the previous CurrentUser as it was.
        public static async Task<ParseUser> LogInAsync(string username, string password)
        {
            var body = new JsonObject { ["username"] = username, ["password"] = password };
            var user = new ParseUser();
            user.Merge(await ParseClient.RequestAsync(HttpMethod.Post, "login", body, false));
            SetCurrentUser(user);
            return user;
        }

        internal override void Merge(JsonObject json)
        {
            if (json["sessionToken"] != null)
            {
                SessionToken = (string)json["sessionToken"];
                json = (JsonObject)json.DeepClone();
                json.Remove("sessionToken");
            }
            base.Merge(json);
        }

        static void SetCurrentUser(ParseUser user)
        {
            currentUser = user;
            currentUserLoaded = true;
            var json = user.ToJson();
            json["sessionToken"] = user.SessionToken;
            // Only sign-up and log-in write this file. SaveAsync on the current user leaves the
            // stored copy as it was here, while the SDK rewrites its stored current user when it
            // is saved.
            File.WriteAllText(ParseClient.DataPath(CurrentUserFile), json.ToJsonString());
        }
    }
}
