// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts a Forms application and
// Forms.Init, which here sets up the headless platform instead of Android renderers.
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Platform.Android
{
    public enum AndroidTitleBarVisibility { Default, Never }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        Xamarin.Forms.Application application;
        bool started;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application;
            Xamarin.Forms.Application.Current = application;
            HeadlessPlatform.Attach(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static AndroidTitleBarVisibility TitleBarVisibility { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only stores the value here; on Android, Never makes FormsApplicationActivity hide the
        /// title bar.
        /// </summary>
        public static void SetTitleBarVisibility(AndroidTitleBarVisibility visibility) => TitleBarVisibility = visibility;

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            HeadlessPlatform.Init();
            IsInitialized = true;
        }
    }
}
