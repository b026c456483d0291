// Stand-in for Xamarin.Forms.Platform.Android (not served by any registry here): the Android host
// of Xamarin.Forms with no renderers. Forms.Init installs headless platform services; an activity's
// LoadApplication starts the app; Host plays the renderers' part (pages that come to the top get
// IsPlatformEnabled and Appearing, alerts and action sheets are answered) and pumps the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.HeadlessPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Platform.Android.Host.Start();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public void LoadApplication(Application application)
        {
            Host.Application = application;
            application.SendStart();
            Host.Pump();
        }
    }

    /// <summary>
    /// The renderers' and the main thread's part. The main thread is whichever thread pumps; work
    /// posted to it (BeginInvokeOnMainThread, timers, await continuations of code that ran on it)
    /// waits in a queue until Pump runs it.
    /// </summary>
    public static class Host
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Queue<object> answers = new Queue<object>();
        static readonly MainThreadContext context = new MainThreadContext();

        public static Application Application { get; internal set; }

        /// <summary>The page on top, as a person would see it.</summary>
        public static Page TopPage { get; private set; }

        /// <summary>Every line the host printed: pages that came to the top and dialogs.</summary>
        public static List<string> Log { get; } = new List<string>();

        /// <summary>Pages that came to the top, in order.</summary>
        public static List<Page> Shown { get; } = new List<Page>();

        /// <summary>
        /// Queues the answer to the next alert (bool) or action sheet (the button's text, or null for
        /// cancel). Without one, alerts are accepted and action sheets take their first button.
        /// </summary>
        public static void QueueAnswer(object answer) { lock (answers) answers.Enqueue(answer); }

        internal static void Start()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(context, Page.AlertSignalName, (page, args) =>
            {
                Write($"alert: {args.Title} | {args.Message} [{args.Accept}|{args.Cancel}]");
                args.SetResult(TryNext(out object answer) ? (bool)answer : args.Accept != null);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(context, Page.ActionSheetSignalName, (page, args) =>
            {
                Write($"action sheet: {args.Title} [{string.Join("|", args.Buttons ?? Enumerable.Empty<string>())}]");
                args.SetResult(TryNext(out object answer) ? (string)answer : args.Buttons?.FirstOrDefault() ?? args.Cancel);
            });
        }

        static bool TryNext(out object answer)
        {
            lock (answers)
            {
                bool queued = answers.Count > 0;
                answer = queued ? answers.Dequeue() : null;
                return queued;
            }
        }

        internal static void Write(string line)
        {
            lock (Log) Log.Add(line);
            Console.WriteLine(line);
        }

        internal static void Post(Action action) => queue.Add(action);

        /// <summary>Runs what waits on the main thread until the queue stays empty for a moment.</summary>
        public static void Pump() => PumpUntil(() => false, TimeSpan.FromMilliseconds(200), idleStops: true);

        /// <summary>
        /// Pumps the main thread until the condition holds (true) or the time runs out (false);
        /// with idleStops, also when nothing arrives for the given time.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout, bool idleStops = false)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var end = DateTime.UtcNow + timeout;
                while (true)
                {
                    CheckTop();
                    if (condition()) return true;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    // Work that ends off the main thread posts nothing here, so the condition is looked at again at least every 50 ms.
                    if (queue.TryTake(out Action action, idleStops ? timeout : (left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50))))
                    {
                        action();
                        if (idleStops) end = DateTime.UtcNow + timeout;
                    }
                    else if (idleStops) { CheckTop(); return condition(); }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs the action on the main thread, pumping until it is done, and returns.</summary>
        public static void Run(Func<Task> action, TimeSpan? timeout = null)
        {
            Task task = null;
            Post(() => task = action());
            if (!PumpUntil(() => task != null && task.IsCompleted, timeout ?? TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The main thread did not finish in time.");
            task.GetAwaiter().GetResult();
        }

        static void CheckTop()
        {
            Page top = Visible(Application?.MainPage, enable: true);
            if (top == null || top == TopPage) return;
            var old = TopPage;
            TopPage = top;
            old?.SendDisappearing();
            lock (Shown) Shown.Add(top);
            Write($"page: {top.GetType().FullName} \"{top.Title}\"");
            top.SendAppearing();
        }

        /// <summary>The page on top of the visible tree; enable marks every visible page as rendered.</summary>
        static Page Visible(Page page, bool enable)
        {
            if (page == null) return null;
            if (enable && !page.IsPlatformEnabled) page.IsPlatformEnabled = true;
            var modal = page.Navigation?.ModalStack?.LastOrDefault();
            if (modal != null && modal != page) return Visible(modal, enable);
            switch (page)
            {
                case MasterDetailPage md:
                    if (md.IsPresented) Visible(md.Master, enable);
                    return Visible(md.Detail, enable) ?? md;
                case NavigationPage nav:
                    return Visible(nav.CurrentPage, enable) ?? nav;
                case MultiPage<Page> multi:
                    return Visible(multi.CurrentPage, enable) ?? multi;
                default:
                    return page;
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => SynchronizationContext.Current == null;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => store;
        static readonly MemoryStorage store = new MemoryStorage();

        public void OpenUriAction(Uri uri) => Host.Write("open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Host.Post(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Console.WriteLine("quit");

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    /// <summary>The app's isolated storage (image caches of UriImageSource), kept in memory.</summary>
    class MemoryStorage : IIsolatedStorageFile
    {
        readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
        readonly ConcurrentDictionary<string, bool> directories = new ConcurrentDictionary<string, bool>();

        public Task CreateDirectoryAsync(string path) { directories[path] = true; return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(directories.ContainsKey(path));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(files.ContainsKey(path));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.Now);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            if (access == FileAccess.Read)
                return files.TryGetValue(path, out var data) ? Task.FromResult<Stream>(new MemoryStream(data, false)) : throw new FileNotFoundException(path);
            return Task.FromResult<Stream>(new Saved(path, files));
        }

        class Saved : MemoryStream
        {
            readonly string path; readonly ConcurrentDictionary<string, byte[]> files;
            public Saved(string path, ConcurrentDictionary<string, byte[]> files) { this.path = path; this.files = files; }
            protected override void Dispose(bool disposing) { if (disposing) files[path] = ToArray(); base.Dispose(disposing); }
        }
    }

    /// <summary>Animations finish at once: there is nothing to draw.</summary>
    class HeadlessTicker : Ticker
    {
        protected override void EnableTimer() => Host.Post(() => SendSignals(long.MaxValue / 2));
        protected override void DisableTimer() { }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
