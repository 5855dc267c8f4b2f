// Stand-in for what Xamarin.Forms' Android platform and renderers do at run time, with no screen:
// the platform services (main thread queue, timers on a virtual clock, Device.OpenUri), dialogs,
// modal navigation, and Appearing/IsPlatformEnabled on the visible page. The host and tests pump it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        static MainThread mainThread;
        static readonly object subscriber = new object();
        static readonly ModalNavigation modals = new ModalNavigation();
        static readonly List<Timer> timers = new List<Timer>();
        static Application application;
        static Page visible;
        static DateTime lastWork;

        public static TimeSpan Clock { get; private set; } // the virtual clock of Device.StartTimer
        public static readonly List<object> Dialogs = new List<object>(); // AlertArguments or ActionSheetArguments, newest last
        public static readonly List<Uri> OpenedUris = new List<Uri>();
        public static TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(250);
        public static Page VisiblePage => visible;
        public static IReadOnlyList<Page> ModalStack => modals.ModalStack;

        // Forms.Init: the calling thread becomes the main thread; a new launch starts from a clean state.
        public static void Init()
        {
            visible?.SendDisappearing();
            visible = null;
            application = null;
            modals.Stack.Clear();
            lock (timers) timers.Clear();
            Dialogs.Clear();
            OpenedUris.Clear();
            mainThread = new MainThread();
            SynchronizationContext.SetSynchronizationContext(mainThread);
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            // The idiom is always Phone here, where Android chooses Tablet on wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Resources());
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
        }

        // LoadApplication: the application whose pages are shown.
        public static void Attach(Application app)
        {
            application = app;
            app.NavigationProxy.Inner = modals;
            // Setting a new main page takes the modal pages off the screen, as on Android.
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) modals.Stack.Clear(); };
        }

        // Runs everything posted to the main thread (from the calling thread), keeping the visible page current.
        public static void RunPending()
        {
            if (mainThread == null) throw new InvalidOperationException("Forms.Init has not run.");
            mainThread.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            while (true)
            {
                if (mainThread.RunOne()) lastWork = DateTime.UtcNow;
                else if (!ShowVisiblePage()) return;
            }
        }

        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                RunPending();
                if (condition()) return true;
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                mainThread.Wait(left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
            }
        }

        // Idle: the queue has been quiet for QuietPeriod and no async void method is running, unless one waits on a dialog.
        public static bool RunUntilIdle(TimeSpan? timeout = null)
        {
            lastWork = DateTime.UtcNow;
            return RunUntil(() => (mainThread.Operations == 0 || Dialogs.Count > 0) && DateTime.UtcNow - lastWork >= QuietPeriod,
                timeout ?? TimeSpan.FromSeconds(30));
        }

        // Fires the timers due in span in order, re-arming those that return true, letting the app go idle after each.
        public static void Advance(TimeSpan span)
        {
            var end = Clock + span;
            while (true)
            {
                Timer next;
                lock (timers)
                {
                    next = timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault();
                    if (next == null) break;
                    timers.Remove(next);
                }
                Clock = next.Due;
                if (next.Callback() && next.Interval > TimeSpan.Zero)
                    lock (timers) { next.Due += next.Interval; timers.Add(next); }
                RunUntilIdle();
            }
            Clock = end;
            RunUntilIdle();
        }

        // Answers the newest dialog: an alert by its accept (true) or cancel (false) text, an action sheet by a button (cancel: null).
        public static void Answer(string text)
        {
            if (Dialogs.Count == 0) throw new InvalidOperationException("No dialog is showing.");
            var dialog = Dialogs[Dialogs.Count - 1];
            bool Is(string button) => button != null && string.Equals(button, text, StringComparison.OrdinalIgnoreCase);
            if (dialog is AlertArguments alert)
            {
                if (!Is(alert.Accept) && !Is(alert.Cancel)) throw new ArgumentException("The alert has no button " + text);
                Dialogs.Remove(dialog);
                alert.SetResult(Is(alert.Accept));
            }
            else
            {
                var sheet = (ActionSheetArguments)dialog;
                var button = sheet.Buttons.Append(sheet.Destruction).FirstOrDefault(Is);
                if (button == null && !Is(sheet.Cancel)) throw new ArgumentException("The action sheet has no button " + text);
                Dialogs.Remove(dialog);
                sheet.SetResult(button);
            }
        }

        // The back key: the top modal page or else the main page handles it; an unhandled one pops the top modal page.
        // False when nothing took it (Android would close the app).
        public static bool Back()
        {
            var top = modals.Stack.LastOrDefault();
            if (top == null) return application?.MainPage?.SendBackButtonPressed() ?? false;
            if (!top.SendBackButtonPressed()) application.NavigationProxy.PopModalAsync();
            return true;
        }

        // Renderers enable the pages they show and send Appearing/Disappearing when the page on top changes.
        static bool ShowVisiblePage()
        {
            var page = modals.Stack.LastOrDefault() ?? application?.MainPage;
            while (page != null)
            {
                page.IsPlatformEnabled = true;
                var next = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
                if (next == null) break;
                page = next;
            }
            if (page == visible) return false;
            var old = visible;
            visible = page;
            old?.SendDisappearing();
            page?.SendAppearing();
            return true;
        }

        sealed class Timer { public TimeSpan Due, Interval; public Func<bool> Callback; }

        sealed class MainThread : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            readonly AutoResetEvent posted = new AutoResetEvent(false);
            public Thread Thread = Thread.CurrentThread;
            public int Operations;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
                posted.Set();
            }

            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
            public override SynchronizationContext CreateCopy() => this;

            public bool RunOne()
            {
                (SendOrPostCallback d, object state) work;
                lock (queue)
                {
                    if (queue.Count == 0) return false;
                    work = queue.Dequeue();
                }
                work.d(work.state);
                return true;
            }

            public void Wait(TimeSpan time) => posted.WaitOne(time);
        }

        // The navigation a platform gives the application: it holds the modal pages.
        sealed class ModalNavigation : INavigation
        {
            public readonly List<Page> Stack = new List<Page>();
            public IReadOnlyList<Page> ModalStack => Stack.ToList();
            public IReadOnlyList<Page> NavigationStack => new Page[0];
            public Task PushModalAsync(Page page) => PushModalAsync(page, true);
            public Task PushModalAsync(Page page, bool animated) { Stack.Add(page); return Task.CompletedTask; }
            public Task<Page> PopModalAsync() => PopModalAsync(true);
            public Task<Page> PopModalAsync(bool animated) { var page = Stack.Last(); Stack.Remove(page); return Task.FromResult(page); }
            static Exception NoNavigationPage() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            public void InsertPageBefore(Page page, Page before) => throw NoNavigationPage();
            public Task<Page> PopAsync() => throw NoNavigationPage();
            public Task<Page> PopAsync(bool animated) => throw NoNavigationPage();
            public Task PopToRootAsync() => throw NoNavigationPage();
            public Task PopToRootAsync(bool animated) => throw NoNavigationPage();
            public Task PushAsync(Page page) => throw NoNavigationPage();
            public Task PushAsync(Page page, bool animated) => throw NoNavigationPage();
            public void RemovePage(Page page) => throw NoNavigationPage();
        }

        sealed class Services : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread.Thread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light here, where Android follows the device's night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);
            public Ticker CreateTicker() => new InstantTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            /// <summary>
            /// The type and useOldSizes arguments are ignored, and every size not listed gives 14,
            /// where Android gives differing values for sizes such as Body, Caption and Subtitle.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type type, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Title => 24, _ => 14 };
            /// <summary>
            /// Every name gives Color.Default in this stub, where Android looks the name up among
            /// its system colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            /// <summary>
            /// Only records and prints the address, where Android starts an activity to view it.
            /// </summary>
            public void OpenUriAction(Uri uri) { OpenedUris.Add(uri); Console.WriteLine("open: " + uri); }
            public void StartTimer(TimeSpan interval, Func<bool> callback) { lock (timers) timers.Add(new Timer { Due = Clock + interval, Interval = interval, Callback = callback }); }
            /// <summary>
            /// Does nothing here, unlike Android, where quitting ends the activity.
            /// </summary>
            public void QuitApplication() { }
            /// <summary>
            /// Every view measures as zero by zero here, where Android measures the view's native
            /// control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double width, double height) => new SizeRequest(new Size(0, 0));
        }

        // The app's private storage (Forms keeps its image cache there): a folder in the app data folder.
        sealed class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetEnvironmentVariable("APP_DATA_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MultiEventsApp"), "store", path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        // Animations end at once: there is no screen to draw their frames on.
        sealed class InstantTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        sealed class Info : DeviceInfo
        {
            /// <summary>
            /// Fixed screen figures, where Android reads them from the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class Resources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so the Device.Styles keys resolve to nothing, where Android
            /// fills them with its text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
