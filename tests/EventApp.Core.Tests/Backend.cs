/*
 * Provides what the core tests share. Backend is a collection fixture that runs the backend server
 * on a temporary data folder. TestApp resets the MvvmCross container, registers recording fakes
 * and starts App. Backend writes TestData, starts on port 0 and keeps the port it was actually
 * given. After the first start it exports that address through EVENTAPP_API_ENDPOINT. Tests drive
 * view models through TestApp.Load and read the fakes afterwards. Until polls such a reading every
 * 20 ms for at most 500 tries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EventApp.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

namespace EventApp.Core.Tests
{
    /// <summary>
    /// Tests in this collection never run in parallel, because they share the static IoC container,
    /// UserDialogs.Instance and one server.
    /// </summary>
    [CollectionDefinition("core", DisableParallelization = true)]
    public class CoreCollection : ICollectionFixture<Backend>
    {
    }

    /// <summary>
    /// The backend stand-in on a free loopback port with small data written here. The app reads its base URL once
    /// per process, so one backend serves every test; StopAsync and StartAsync take it down and up on that port.
    /// </summary>
    public class Backend : IAsyncLifetime
    {
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("eventapp-cms").FullName;
        WebApplication _server;
        /// <summary>
        /// Port 0 lets the operating system pick a free port on the first start. StartAsync then
        /// replaces _url with the bound address, so a restart after StopAsync binds that same port
        /// again.
        /// </summary>
        string _url = "http://127.0.0.1:0";

        /// <summary>
        /// The files exist before the server starts. The variable is set only after StartAsync, so
        /// it holds the real port rather than 0.
        /// </summary>
        public async Task InitializeAsync()
        {
            foreach (var file in TestData.Files())
                Write(file.Key, file.Value);
            await StartAsync();
            Environment.SetEnvironmentVariable("EVENTAPP_API_ENDPOINT", _url + "/");
        }

        /// <summary>
        /// Tests also call this while the server runs, to change data between two requests. The
        /// JSON is written as given, and name is a path under cms whose folders are created first.
        /// </summary>
        public void Write(string name, string json)
        {
            var path = Path.Combine(DataFolder, "cms", name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        public async Task StartAsync()
        {
            // Command-line style arguments: the listen URL, the data folder, and a log level that
            // keeps only warnings and above.
            _server = Server.BackendServer.Build(new[] { "--urls", _url, "--data", DataFolder, "--Logging:LogLevel:Default", "Warning" });
            await _server.StartAsync();
            // The first address the server bound, with the real port in place of 0.
            _url = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task StopAsync()
        {
            // The server is disposed after it stops. Disposing releases the port so the next
            // StartAsync can bind it, and StartAsync replaces _server with a new instance.
            await _server.StopAsync();
            await _server.DisposeAsync();
        }

        public Task DisposeAsync()
        {
            return StopAsync();
        }
    }

    /// <summary>The app as Setup starts it, with the platform services replaced by the recording fakes below.</summary>
    public class TestApp
    {
        /// <summary>
        /// Each TestApp has its own fakes. The constructor registers them as singletons, so later
        /// resolutions reach this instance's records.
        /// </summary>
        public Presenter Presenter { get; } = new Presenter();
        public Analytics Analytics { get; } = new Analytics();
        public Native Native { get; } = new Native();
        public RecordedUserDialogs Dialogs { get; } = new RecordedUserDialogs();

        /// <summary>
        /// Initialize replaces the container, so each new TestApp drops every earlier registration.
        /// UserDialogs.Instance is static, so the dialogs of the last TestApp built record every
        /// dialog.
        /// </summary>
        public TestApp()
        {
            MvxSimpleIoCContainer.Initialize();
            UserDialogs.Instance = Dialogs;
            Mvx.RegisterSingleton<IAnalyticsService>(Analytics);
            Mvx.RegisterSingleton<INativeService>(Native);
            Mvx.RegisterSingleton<ISQLitePlatform>(new SQLitePlatformAndroidN());
            Mvx.RegisterSingleton<IMvxViewPresenter>(Presenter);
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            new App().Initialize();
        }

        /// <summary>Builds the view model of a request as the platform's view would.</summary>
        public T Load<T>(MvxViewModelRequest request) where T : class
        {
            // Uses the loader registered in the constructor, so the view model is built from the
            // request's parameters.
            return (T)Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
        }

        /// <summary>
        /// keyValues is read as key, value pairs and must have an even length. For example,
        /// ("EventCode", "demo") gives {EventCode: demo}.
        /// </summary>
        public T Load<T>(params string[] keyValues) where T : class
        {
            var data = new Dictionary<string, string>();
            for (var i = 0; i < keyValues.Length; i += 2)
                data[keyValues[i]] = keyValues[i + 1];
            return Load<T>(new MvxViewModelRequest(typeof(T), new MvxBundle(data), null));
        }

        /// <summary>Loads an event as the preview code screen hands it on, and waits for the screen that follows.</summary>
        public async Task<MvxViewModelRequest> LoadEventAsync(string eventCode)
        {
            // Only requests added after this count is taken are looked at, and the load screen
            // itself is skipped. The result is the first other screen, such as MainViewModel or
            // AppOutdatedViewModel.
            var shown = Presenter.Requests.Count;
            Load<LoadEventViewModel>("EventCode", eventCode);
            return await Until(() => Presenter.Requests.Skip(shown).FirstOrDefault(r => r.ViewModelType != typeof(LoadEventViewModel)));
        }

        public async Task<MvxViewModelRequest> ShownAsync<T>()
        {
            // LastOrDefault returns the newest request of that type, so a matching screen shown
            // earlier in the test also satisfies the wait.
            return await Until(() => Presenter.Requests.LastOrDefault(r => r.ViewModelType == typeof(T)));
        }

        /// <summary>
        /// Returns the probe's first non-null value. 500 tries with a 20 ms delay between them give
        /// roughly 10 s before the TimeoutException. An exception thrown by probe ends the wait at
        /// once.
        /// </summary>
        public static async Task<T> Until<T>(Func<T> probe) where T : class
        {
            for (var i = 0; i < 500; i++)
            {
                var value = probe();
                if (value != null)
                    return value;
                await Task.Delay(20);
            }
            throw new TimeoutException("The app did not get there in 10 s");
        }

        public static Task Until(Func<bool> condition)
        {
            // true becomes a non-null empty string, which is enough to stop the generic poll.
            return Until(() => condition() ? "" : null);
        }
    }

    /// <summary>
    /// Records shows and closes instead of presenting them. The lists are locked, and the getters
    /// return copies, so a test can enumerate them while app code appends from another thread.
    /// </summary>
    public class Presenter : IMvxViewPresenter
    {
        readonly List<MvxViewModelRequest> _requests = new List<MvxViewModelRequest>();
        readonly List<IMvxViewModel> _closed = new List<IMvxViewModel>();

        public List<IMvxViewModel> Closed
        {
            get { lock (_closed) return _closed.ToList(); }
        }

        public List<MvxViewModelRequest> Requests
        {
            get { lock (_requests) return _requests.ToList(); }
        }

        public void Show(MvxViewModelRequest request)
        {
            lock (_requests) _requests.Add(request);
        }

        public void Close(IMvxViewModel viewModel)
        {
            lock (_closed) _closed.Add(viewModel);
        }

        /// <summary>
        /// Presentation hints are ignored.
        /// </summary>
        public void ChangePresentation(MvxPresentationHint hint)
        {
        }
    }

    public class Analytics : IAnalyticsService
    {
        public List<string> Events { get; } = new List<string>();

        public void TrackEvent(string category, string action, string label, int value = 0)
        {
            // Recorded as category/action/label, and value is dropped.
            lock (Events) Events.Add(category + "/" + action + "/" + label);
        }

        public void TrackView(string viewName)
        {
        }
    }

    public class Native : INativeService
    {
        public List<Tweet> Tweets { get; } = new List<Tweet>();
        /// <summary>
        /// Each Native gets its own temporary folder, so the database file of every TestApp is new.
        /// </summary>
        public string DataFolderPath { get; } = Directory.CreateTempSubdirectory("eventapp-data").FullName;

        public void HandleTweet(Tweet tweet)
        {
            Tweets.Add(tweet);
        }
    }
}
