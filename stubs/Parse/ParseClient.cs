// Stands in for the Parse .NET SDK: ParseClient, the settings and the HTTP calls to Parse Server's REST API.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseClient
    {
        public class Configuration
        {
            public string ApplicationId { get; set; }
            public string Server { get; set; }
            public string WindowsKey { get; set; }
        }

        static readonly HttpClient http = new HttpClient();
        static Configuration current;

        public static void Initialize(Configuration configuration)
        {
            current = new Configuration
            {
                ApplicationId = configuration.ApplicationId,
                Server = configuration.Server.EndsWith("/") ? configuration.Server : configuration.Server + "/",
                WindowsKey = configuration.WindowsKey
            };
            // Each launch reads the signed-in user from the device again.
            ParseUser.currentUserLoaded = false;
        }

        // What a phone keeps across launches: the signed-in user and the installation id.
        internal static string DataPath(string fileName)
        {
            string dir = Environment.GetEnvironmentVariable("APP_DATA_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MultiEventsApp");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        internal static Task<JsonObject> RequestAsync(HttpMethod method, string path, JsonObject body, bool withSession = true)
        {
            HttpContent content = body == null ? null : new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
            return RequestAsync(method, path, content, withSession);
        }

        internal static async Task<JsonObject> RequestAsync(HttpMethod method, string path, HttpContent content, bool withSession = true)
        {
            if (current == null)
                throw new InvalidOperationException("ParseClient.Initialize must be called first.");
            var request = new HttpRequestMessage(method, new Uri(new Uri(current.Server), path)) { Content = content };
            request.Headers.Add("X-Parse-Application-Id", current.ApplicationId);
            if (current.WindowsKey != null)
                request.Headers.Add("X-Parse-Windows-Key", current.WindowsKey);
            string sessionToken = withSession ? ParseUser.CurrentUser?.SessionToken : null;
            if (sessionToken != null)
                request.Headers.Add("X-Parse-Session-Token", sessionToken);

            using (var response = await http.SendAsync(request))
            {
                string text = await response.Content.ReadAsStringAsync();
                JsonObject json = null;
                try { json = JsonNode.Parse(text) as JsonObject; } catch (System.Text.Json.JsonException) { }
                if (!response.IsSuccessStatusCode)
                {
                    if (json != null && json["error"] != null)
                        throw new ParseException((int?)json["code"] ?? (int)response.StatusCode, json["error"].ToString());
                    throw new ParseException((int)response.StatusCode, text.Length > 0 ? text : response.ReasonPhrase);
                }
                if (json == null)
                    throw new ParseException(ParseException.OtherCause, "Invalid response received from server.");
                return json;
            }
        }
    }

    public class ParseException : Exception
    {
        /// <summary>
        /// Codes are plain int constants in this stub, while the SDK's ParseException exposes Code
        /// as its ParseException.ErrorCode enum.
        /// </summary>
        public const int OtherCause = -1;
        public const int ObjectNotFound = 101;

        public ParseException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
