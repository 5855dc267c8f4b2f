// Stands in for the Parse .NET SDK: ParseInstallation, this device's row in _Installation, its id kept in the app data folder.
using System;
using System.IO;

namespace Parse
{
    public class ParseInstallation : ParseObject
    {
        const string InstallationIdFile = "parse_installation_id";

        static ParseInstallation currentInstallation;

        ParseInstallation() : base("_Installation")
        {
        }

        public static ParseInstallation CurrentInstallation
        {
            get
            {
                if (currentInstallation == null)
                {
                    string path = ParseClient.DataPath(InstallationIdFile);
                    if (!File.Exists(path))
                        File.WriteAllText(path, Guid.NewGuid().ToString());
                    var installation = new ParseInstallation();
                    installation["installationId"] = File.ReadAllText(path).Trim();
                    // deviceType is always android here; the SDK sets it from the platform and
                    // also fills timeZone and appVersion.
                    installation["deviceType"] = "android";
                    currentInstallation = installation;
                }
                return currentInstallation;
            }
        }

        public string DeviceToken
        {
            get { return Get<string>("deviceToken"); }
            set { this["deviceToken"] = value; }
        }
    }
}
