/*
 * Four values persisted through CrossSettings, each with its own key string. Each getter returns
 * the stored value or the default given (true, false, "" and ""), and each setter writes straight
 * through. This class keeps no copy of its own and needs no separate save step.
 */
using Plugin.Settings;

namespace MultiEventsApp.Helpers
{
    /// <summary>
    /// App settings kept on the device through Plugin.Settings, so they outlast a relaunch.
    /// </summary>
    public static class Settings
    {
        public static bool IsFirstRun
        {
            // Defaults to true, so a fresh install reports a first run until something sets it to
            // false.
            get { return CrossSettings.Current.GetValueOrDefault("IsFirstRun", true); }
            set { CrossSettings.Current.AddOrUpdateValue("IsFirstRun", value); }
        }

        public static bool IsTempPassGenerated
        {
            get { return CrossSettings.Current.GetValueOrDefault("IsTempPassGenerated", false); }
            set { CrossSettings.Current.AddOrUpdateValue("IsTempPassGenerated", value); }
        }

        public static string Username
        {
            get { return CrossSettings.Current.GetValueOrDefault("Username", ""); }
            set { CrossSettings.Current.AddOrUpdateValue("Username", value); }
        }

        public static string UserID
        {
            get { return CrossSettings.Current.GetValueOrDefault("UserID", ""); }
            set { CrossSettings.Current.AddOrUpdateValue("UserID", value); }
        }
    }
}
