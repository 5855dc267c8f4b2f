// Stand-in for the Android OS starting the app: it applies the settings, creates MainActivity and runs
// its lifecycle (OnCreate, OnStart) as Android's Instrumentation does, then lets the app settle.
using System;
using MultiEventsApp;
using MultiEventsApp.Droid;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public static class Launcher
    {
        /// <summary>Constants.Parse_ServerURL and Constants.Mandrill_ApiUrl from PARSE_SERVER_URL and
        /// MANDRILL_API_URL, defaulting to the local servers.</summary>
        public static void ApplySettings()
        {
            Constants.Parse_ServerURL = Setting("PARSE_SERVER_URL", "http://127.0.0.1:1337/parse/");
            Constants.Mandrill_ApiUrl = Setting("MANDRILL_API_URL", "http://127.0.0.1:1338/api/1.0");
        }

        /// <summary>Launches the app on the calling thread, which becomes its main thread, and pumps it until idle.</summary>
        public static MainActivity Launch()
        {
            ApplySettings();
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            HeadlessPlatform.RunUntilIdle();
            return activity;
        }

        static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
