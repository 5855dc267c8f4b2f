// Stand-in for the HockeyApp Android SDK (crash reporting and usage metrics): registration and
// custom events, which are recorded and printed.
using System;
using System.Collections.Generic;

namespace HockeyApp.Android
{
    public static class CrashManager
    {
        public static string AppId { get; private set; }
        public static void Register(global::Android.App.Activity activity, string appId) => AppId = appId;
    }
}

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static string AppId { get; private set; }
        public static readonly List<string> Events = new List<string>();

        public static void Register(global::Android.App.Application application, string appId) => AppId = appId;

        public static void TrackEvent(string eventName)
        {
            lock (Events) Events.Add(eventName);
            Console.WriteLine("event: " + eventName);
        }
    }
}
