/*
 * Android launch activity that starts the shared Xamarin.Forms app. OnCreate initializes Forms and
 * maps, stores itself in a static field, configures the Parse client, assigns the App's shared
 * Parse and platform managers, registers HockeyApp crash and metrics reporting, and tries GCM push
 * registration. It calls LoadApplication last, so those static App fields are set before the App
 * object is built.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Xamarin.Forms;
using System.IO;
using Parse;
using HockeyApp;
using HockeyApp.Android;
using Xamarin.Forms.Platform.Android;
using Plugin.Permissions;
using Gcm.Client;


namespace MultiEventsApp.Droid
{
	/// <summary>
	/// Listing orientation and screen-size changes means the activity is not recreated on those
	/// changes, so OnCreate does not run again.
	/// </summary>
	[Activity(Label = "Contoso Business Conference", MainLauncher = true, Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainActivity : FormsApplicationActivity
	{
		/// <summary>
		/// This stays null until the first OnCreate and then points to the most recently created
		/// activity.
		/// </summary>
		private static MainActivity instance;
		public static MainActivity CurrentActivity
		{
			get
			{
				return instance;
			}
		}
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Xamarin.Forms.Forms.SetTitleBarVisibility(AndroidTitleBarVisibility.Never);
			Xamarin.Forms.Forms.Init(this, bundle);
			Xamarin.FormsMaps.Init(this, bundle);

			instance = this;

			ParseClient.Initialize(new ParseClient.Configuration
				{
					ApplicationId = Constants.Parse_ApplicationId,
					Server = Constants.Parse_ServerURL,
					WindowsKey = Constants.Parse_DotNetKey
				});

			App.ParseApiManagerObject = new ParseApiManager(ParseAPI.Default);

			App.PlatformManagerObject = new PlatformManager(Droid.Platform.Default);

			CrashManager.Register(this, Constants.Hockey_AndroidAppId);
			HockeyApp.Android.Metrics.MetricsManager.Register(Application, Constants.Hockey_AndroidAppId);

			// Push setup errors are shown in a dialog instead of being thrown, so startup still
			// reaches LoadApplication.
			try
			{
				// Check to ensure everything's set up right
				GcmClient.CheckDevice(this);
				GcmClient.CheckManifest(this);

				// Register for push notifications
				System.Diagnostics.Debug.WriteLine("Registering...");
				GcmClient.Register(this, PushHandlerBroadcastReceiver.SENDER_IDS);

			}
			catch (Java.Net.MalformedURLException)
			{
				CreateAndShowDialog((Java.Lang.String)"There was an error creating the client. Verify the URL.", (Java.Lang.String)"Error");
			}
			catch (Java.Lang.Exception e) // For missing resource error, etc.
			{
				CreateAndShowDialog((Java.Lang.String)e.Message, (Java.Lang.String)"Error");
			}

			LoadApplication(new App());

		}

		protected override void OnStart()
		{
			base.OnStart();
			// OnStart runs every time the activity becomes visible, so the installation is saved
			// each time. The save is not awaited, so OnStart returns before it finishes.
			var installation = ParseInstallation.CurrentInstallation;
			installation.SaveAsync();
			Console.WriteLine("You received a notification! {0}", installation.DeviceToken);
		}

		void CreateAndShowDialog(Java.Lang.String message, Java.Lang.String title)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);

			builder.SetMessage(message);
			builder.SetTitle(title);
			builder.Create().Show();
		}

		/// <summary>
		/// Permission results are passed to Plugin.Permissions so that it can finish the requests
		/// it made.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
