// The phone stand-in's platform part: what Xamarin.Forms 5 asks of a platform (Device.PlatformServices,
// Device.Info, system resources, properties store), with one UI thread that runs posted work in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pelrevel.Headless
{
    /// <summary>The UI thread: a queue of work run in order on one thread, which is also its SynchronizationContext.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(Action Work, bool Counted)> queue = new BlockingCollection<(Action, bool)>();
        private readonly Thread thread;
        private int pending;
        private long posts;

        public UiThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try { work.Work(); }
                    catch (Exception e) { Console.Error.WriteLine("Unhandled on the UI thread: " + e); }
                    finally
                    {
                        if (work.Counted)
                            Interlocked.Decrement(ref pending);
                    }
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == thread;

        /// <summary>True while posted work waits or runs.</summary>
        public bool Busy => Volatile.Read(ref pending) > 0;

        /// <summary>How many pieces of work were posted so far; a change means the app is still at work.</summary>
        public long Posts => Interlocked.Read(ref posts);

        public override void Post(SendOrPostCallback d, object state) => Add(() => d(state));

        private void Add(Action work)
        {
            Interlocked.Increment(ref pending);
            Interlocked.Increment(ref posts);
            queue.Add((work, true));
        }

        /// <summary>Work that does not count as the app being busy: animation frames, which may never stop.</summary>
        public void PostFrame(Action work) => queue.Add((work, false));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return Task.FromResult(0); });

        /// <summary>Runs the work on the UI thread and waits for it, including what it awaits.</summary>
        public T Invoke<T>(Func<Task<T>> work)
        {
            if (IsUiThread)
                throw new InvalidOperationException("Invoke from the UI thread would wait for itself");
            var done = new TaskCompletionSource<T>();
            Add(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action work) => Invoke(() => { work(); return Task.FromResult(0); });

        public T Get<T>(Func<T> work) => Invoke(() => Task.FromResult(work()));
    }

    public static class HeadlessPlatform
    {
        public static UiThread Ui { get; private set; }

        /// <summary>What Forms.Init does on a phone. Once per process.</summary>
        public static void Init()
        {
            if (Ui != null)
                return;
            Ui = new UiThread();
            Device.PlatformServices = new PlatformServices(Ui);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly UiThread ui;

        public PlatformServices(UiThread ui)
        {
            this.ui = ui;
        }

        public string RuntimePlatform => Device.Android;

        public bool IsInvokeRequired => !ui.IsUiThread;

        /// <summary>
        /// Always Light here, whereas a phone reports the theme the user has set, so dark values of
        /// theme-dependent styles never apply.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new HeadlessTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>No native control to measure: estimated from the text.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
            // Width is eight per character, at least 40 and at most the width constraint, and
            // height is always 20. For example, "Hello" gives 40 by 20 and a ten-character label
            // gives 80 by 20, where a real renderer measures the native control.
            var size = new Size(Math.Min(Math.Max(8 * text.Length, 40), widthConstraint), 20);
            return new SizeRequest(size, size);
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>UriImageSource's cache, in the data folder.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(DeviceServices.DataFolder, "cache"));

        /// <summary>
        /// Only noted on the screen; on a phone the URI is handed to another app, such as the
        /// browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => HeadlessWindow.Note("opens " + uri);

        public void QuitApplication() => HeadlessWindow.Close();
    }

    internal sealed class HeadlessTicker : Ticker
    {
        private readonly UiThread ui;
        private Timer timer;

        public HeadlessTicker(UiThread ui)
        {
            this.ui = ui;
        }

        protected override void EnableTimer() => timer = new Timer(_ => ui.PostFrame(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    internal sealed class FolderStore : IIsolatedStorageFile
    {
        private readonly string root;

        public FolderStore(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These are the fixed sizes of a 1080 by 1920 phone at scale 3, where the real DeviceInfo
        /// reads the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, so system style keys such as Device.Styles.TitleStyle resolve to nothing, unlike
        /// Android, whose provider fills them.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal sealed class PropertiesStore : IDeserializer
    {
        /// <summary>
        /// Kept only in memory for the life of the process, while a phone writes
        /// Application.Properties to a file that survives a restart.
        /// </summary>
        private IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }
}
