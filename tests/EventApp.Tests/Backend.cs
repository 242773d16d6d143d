/*
 * Starts the real backend server on a loopback port over a temporary data folder of seed JSON,
 * logs the path and auth value of every request it receives, and publishes its address through an
 * environment variable. Device seeds a temporary app data folder, with the secure-storage XML and
 * the SQLite store holding events and colours, before it creates the host that runs the app over
 * that folder. The address is process-wide and the host reads it, so the assembly runs its tests
 * one after another, and a device must be built after the server has started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EventApp.Tests
{
    /// <summary>
    /// Every test class marked with this collection name shares one Backend instance for the whole
    /// run.
    /// </summary>
    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<Backend>
    {
    }

    /// <summary>
    /// The backend stand-in on a free loopback port: Anna has a session in events 7 and 8, Bo in 8; event 7
    /// (code "seven") has an interest, event 8 (code "eight") none and a welcome rule that Anna already earned.
    /// </summary>
    public class Backend : IAsyncLifetime
    {
        /// <summary>
        /// Seed data for the server, converted to real JSON when it is written. The points row has
        /// the same participant, event and rule id as the gamification rule.
        /// </summary>
        const string Data = @"{
 'Sessions': [ { 'Auth': 'anna-7', 'ParticipantId': 1, 'EventId': 7 }, { 'Auth': 'anna-8', 'ParticipantId': 1, 'EventId': 8 },
               { 'Auth': 'bo-8', 'ParticipantId': 2, 'EventId': 8 } ],
 'Participants': [ { 'Id': 1, 'EventId': 7, 'FirstName': 'Anna' }, { 'Id': 2, 'EventId': 8, 'FirstName': 'Bo' } ],
 'Interests': [ { 'EventId': 7, 'Name': 'Design' } ],
 'GamificationRules': [ { 'Id': 1, 'EventId': 8, 'RuleId': 9, 'Frequency': '1', 'Points': 10 } ],
 'Points': [ { 'ParticipantId': 1, 'EventId': 8, 'RuleId': 9, 'ItemId': '', 'Points': 10 } ]
}";

        /// <summary>
        /// Each fixture instance gets its own temporary folder, created at construction, before
        /// InitializeAsync writes into it.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("renledex-server").FullName;
        WebApplication _server;

        /// <summary>
        /// Every request in arrival order, with its auth value. Requests arrive on server threads,
        /// so every access locks the list itself.
        /// </summary>
        public List<(string Path, string Auth)> Requests { get; } = new List<(string, string)>();

        public async Task InitializeAsync()
        {
            File.WriteAllText(Path.Combine(folder, "renledex.json"), Data.Replace('\'', '"'));
            File.WriteAllText(Path.Combine(folder, "events.json"), "[{\"Id\":7,\"EventCode\":\"seven\"},{\"Id\":8,\"EventCode\":\"eight\"}]");
            // Port 0 lets the operating system choose a free port. The address that was actually
            // bound is read back from Urls only after StartAsync.
            _server = Server.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", folder, "--Logging:LogLevel:Default", "Warning" });
            // Added after Build but before the start, so it runs ahead of the server's endpoints
            // for every request.
            _server.Use(async (HttpContext context, Func<Task> next) =>
            {
                // A request without form content gives null here, so the auth value comes from the
                // query string instead. ReadFormAsync caches the form, so the endpoint after this
                // can still read it.
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                lock (Requests)
                    Requests.Add((context.Request.Path, form?["auth"].ToString() ?? context.Request.Query["auth"].ToString()));
                await next();
            });
            await _server.StartAsync();
            // One address for the whole process. A second Backend started in the same run would
            // replace it.
            Environment.SetEnvironmentVariable("RENLEDEX_BASE_URL", _server.Urls.Single());
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }

        /// <summary>
        /// Counts the recorded requests with exactly this path. Tests compare the count before and
        /// after an action to see how many calls the action made.
        /// </summary>
        public int Count(string path)
        {
            lock (Requests)
                return Requests.Count(r => r.Path == path);
        }
    }

    /// <summary>
    /// A device whose data folder holds the app's store with the given events and the app's colours,
    /// and a session (app 5, token) in the secure storage, as a try puts them there.
    /// </summary>
    public sealed class Device : IDisposable
    {
        /// <summary>
        /// The app id that prefixes the secure-storage keys. Stored reads with the same prefix.
        /// </summary>
        public const int AppId = 5;
        public string DataDir { get; } = Directory.CreateTempSubdirectory("renledex-device").FullName;
        public Host Host { get; }

        public Device(string authToken, params AllEvents[] events)
        {
            // shared_prefs holds the secure-storage XML and files holds the database, the same
            // paths that Store and the storage file below use.
            Directory.CreateDirectory(Path.Combine(DataDir, "shared_prefs"));
            Directory.CreateDirectory(Path.Combine(DataDir, "files"));
            // The XML names the current app and stores the token under the key prefixed with that
            // app's id.
            File.WriteAllText(Path.Combine(DataDir, "shared_prefs", "AndroidSecureStorage.xml"),
                $"<map><string name=\"CurrentAppId\">{AppId}</string><string name=\"{AppId}_AuthToken\">{authToken}</string></map>");
            foreach (var e in events)
                Store.InsertOrReplaceRecordWithChildren(e);
            Store.InsertOrReplaceRecordWithChildren(new ApplicationInformation
            {
                appid = AppId,
                startBackgroundColor = "#FFFFFF",
                startForegroundColor = "#202020",
                colorProfile = new ColorProfile { TopNavBackgroundColor = "#1A237E", TopNavForegroundColor = "#FFFFFF" }
            });
            // Created last, after the storage file and the store are seeded, so the app finds the
            // data on its first read.
            Host = new Host(typeof(MyApp).Assembly, DataDir);
        }

        /// <summary>
        /// Each access asks the client for the instance at this database path. Dispose releases it
        /// through DisposeClient.
        /// </summary>
        public IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(new DBManagerParams { DatabasePath = Path.Combine(DataDir, "files", "renledex.db3") });

        /// <summary>
        /// Opens the event detail screen with the event id as a string extra and returns the host's
        /// text of the screen.
        /// </summary>
        public string Start(int eventId) => Host.Start("EventDetailActivity", new Dictionary<string, string> { ["EVENT_ID"] = eventId.ToString() });

        /// <summary>A value of the app's secure storage, of app 5.</summary>
        public string Stored(string key) => Host.OnUi(() => EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString($"{AppId}_{key}").Result);

        public void Dispose()
        {
            Host.Dispose();
            Store.DisposeClient();
        }

        /// <summary>
        /// With located false, the address, city and description are null and both coordinates are
        /// zero.
        /// </summary>
        public static AllEvents Event(int id, string code, bool located = true) => new AllEvents
        {
            Id = id,
            EventCode = code,
            Name = "Design Days",
            StartDate = new DateTime(2025, 3, 5),
            EndDate = new DateTime(2025, 3, 6),
            LanguageCode = "en",
            Address = located ? "Dam 1" : null,
            City = located ? "Amsterdam" : null,
            Description = located ? "Two days of talks." : null,
            Latitude = located ? 52.3731 : 0,
            Longitude = located ? 4.8926 : 0
        };
    }
}
