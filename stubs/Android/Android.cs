// Stand-in for the Android SDK types MainActivity uses (Android.App, Android.Content, Android.Content.PM,
// Android.OS, Android.Runtime, Android.Views, Android.Widget), as the Xamarin.Android runtime binds them.
using System;
using System.Collections.Generic;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Android.Content.Context
    {
        internal static readonly Application Instance = new Application();
    }

    public class Activity : Android.Content.Context
    {
        public Application Application => Application.Instance;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        // The OS drives the lifecycle through these, as Android's Instrumentation does.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
    }

    public class AlertDialog
    {
        readonly string title, message;
        AlertDialog(string title, string message) { this.title = title; this.message = message; }

        /// <summary>
        /// Writes a console line instead of opening a dialog window as Android does, so there are
        /// no buttons to press.
        /// </summary>
        public void Show() => Console.WriteLine("dialog: " + title + ": " + message);

        public class Builder
        {
            string title, message;
            /// <summary>
            /// The context is ignored here; on Android it supplies the dialog's theme and window.
            /// </summary>
            public Builder(Android.Content.Context context) { }
            public Builder SetMessage(Java.Lang.String message) { this.message = message?.ToString(); return this; }
            public Builder SetTitle(Java.Lang.String title) { this.title = title?.ToString(); return this; }
            public AlertDialog Create() => new AlertDialog(title, message);
        }
    }
}

namespace Android.Content
{
    public class Context { }

    public class Intent
    {
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    /// <summary>
    /// Holds only string values here, while an Android Bundle stores many value types and
    /// parcelables.
    /// </summary>
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400 }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
}
