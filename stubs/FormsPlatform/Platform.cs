// Stand-in for a Xamarin.Forms platform (what Forms.Init sets up on a device): the platform services
// (one UI thread that runs what is posted to it, timers, hashes, named sizes) and the system resources
// that Application asks DependencyService for. No renderers: nothing is drawn or measured.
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
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>The UI thread: the thread that calls Run; what is posted to it runs in order there.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        int running;

        public Thread Thread { get; private set; }

        /// <summary>async void methods started on the UI thread that have not ended.</summary>
        public int Running => running;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public void Post(Action action)
        {
            lock (queue)
                queue.Enqueue(action);
        }

        /// <summary>Makes the calling thread the UI thread.</summary>
        public void Attach()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        /// <summary>Runs what was posted until the queue is empty; false if nothing ran.</summary>
        public bool RunPending()
        {
            bool ran = false;
            while (true)
            {
                Action next;
                lock (queue)
                {
                    if (queue.Count == 0)
                        return ran;
                    next = queue.Dequeue();
                }
                next();
                ran = true;
            }
        }
    }

    public class PlatformServices : IPlatformServices
    {
        public PlatformServices(UiThread ui, string runtimePlatform)
        {
            Ui = ui;
            RuntimePlatform = runtimePlatform;
        }

        public UiThread Ui { get; }

        public string RuntimePlatform { get; set; }

        /// <summary>The URIs the app asked the device to open.</summary>
        public List<Uri> Opened { get; } = new List<Uri>();

        public bool IsInvokeRequired => Thread.CurrentThread != Ui.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => Ui.Post(action);

        public Ticker CreateTicker() => new NoTicker();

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
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>The app's own store (image cache): a folder in the temp folder.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(Path.GetTempPath(), "forms-store"));

        public void OpenUriAction(Uri uri) => Opened.Add(uri);

        /// <summary>Runs the callback on the UI thread after each interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Ui.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    class Store : IIsolatedStorageFile
    {
        readonly string root;

        public Store(string root) { this.root = root; }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class FormsHost
    {
        /// <summary>What Forms.Init does on a device: the calling thread becomes the UI thread.</summary>
        public static PlatformServices Init(string runtimePlatform = "Test")
        {
            var ui = new UiThread();
            ui.Attach();
            var services = new PlatformServices(ui, runtimePlatform);
            Device.PlatformServices = services;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            return services;
        }
    }
}
