/*
 * Runs the backend server from Server.BackendServer in-process on loopback, seeded from Data in a
 * new temp folder, and records each request's path and form through a middleware. It hands out
 * DBManagerParams that point the client at that server, or at a closed port through Down. The
 * client's local database file sits in the same temp folder, so every Backend starts with an empty
 * local store. Tests create it with Start, use Params, Store and Posted, and dispose it with await
 * using. Disposing stops the server, disposes the SQL client and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RenleDex.Standard.DB;
using RenleDex.Standard.Platforms;

namespace RenleDex.Standard.Tests
{
    /// <summary>
    /// The backend stand-in on a free loopback port with the test's data, a fresh local database,
    /// and the client's requests as the server received them (path and form).
    /// </summary>
    public sealed class Backend : IAsyncDisposable
    {
        /// <summary>
        /// Written with single quotes so it can sit in a verbatim string. Start turns every
        /// apostrophe into a double quote, so no value may contain one. Event 7 has participants 1
        /// to 4, and participant 4's first name is blank. Event 8 has participant 5. Each session
        /// maps its Auth string to a participant and an event. Event 7 has rules 9 and 6, and event
        /// 8 has rule 9. On the server, participant 1 holds 10 points and participant 2 holds 5.
        /// </summary>
        public const string Data = @"{
 'Sessions': [ { 'Auth': 'anna+1/=', 'ParticipantId': 1, 'EventId': 7 }, { 'Auth': 'bo', 'ParticipantId': 2, 'EventId': 7 },
               { 'Auth': 'cy', 'ParticipantId': 3, 'EventId': 7 }, { 'Auth': 'di', 'ParticipantId': 5, 'EventId': 8 } ],
 'Participants': [
  { 'Id': 1, 'EventId': 7, 'FirstName': 'Anna', 'LastName': 'Berg', 'Interests': [ 'Design' ], 'ParticipantGroups': [ 'G1', 'G2' ], 'Modified': '2024-01-01T00:00:00Z' },
  { 'Id': 2, 'EventId': 7, 'FirstName': 'Bo', 'LastName': 'Ek', 'Interests': [ 'Music' ], 'Modified': '2024-01-01T00:00:00Z' },
  { 'Id': 3, 'EventId': 7, 'FirstName': 'Anna', 'LastName': 'Ahl', 'Modified': '2024-01-01T00:00:00Z' },
  { 'Id': 4, 'EventId': 7, 'FirstName': ' ', 'LastName': 'Blank', 'Modified': '2024-01-01T00:00:00Z' },
  { 'Id': 5, 'EventId': 8, 'FirstName': 'Other', 'LastName': 'Event', 'Modified': '2024-01-01T00:00:00Z' } ],
 'Interests': [ { 'EventId': 7, 'Name': 'Design' }, { 'EventId': 7, 'Name': 'Music' }, { 'EventId': 8, 'Name': 'Golf' } ],
 'GamificationRules': [ { 'Id': 1, 'EventId': 7, 'RuleId': 9, 'Frequency': '1', 'Points': 10 },
                        { 'Id': 2, 'EventId': 7, 'RuleId': 6, 'Frequency': '0', 'Points': 5 },
                        { 'Id': 3, 'EventId': 8, 'RuleId': 9, 'Frequency': '1', 'Points': 10 } ],
 'Points': [ { 'ParticipantId': 1, 'EventId': 7, 'RuleId': 9, 'ItemId': '', 'Points': 10 },
             { 'ParticipantId': 2, 'EventId': 7, 'RuleId': 6, 'ItemId': 'p1', 'Points': 5 } ],
 'SegmentQuestions': [ { 'Id': 1, 'Question': 'Your role?', 'Options': [ 'Speaker', 'Guest' ] } ]
}";

        /// <summary>
        /// Created during construction, so each Backend gets its own folder for both the server's
        /// renledex.json and the client's local.db3.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("renledex").FullName;
        private WebApplication app;

        /// <summary>
        /// Filled from server request threads, so every read and write locks on the list itself.
        /// Form is null when a request has no form content type.
        /// </summary>
        public List<(string Path, Dictionary<string, string> Form)> Requests { get; } = new List<(string, Dictionary<string, string>)>();
        public DBManagerParams Params { get; private set; }

        public static async Task<Backend> Start()
        {
            var backend = new Backend();
            // Written before Build, so the file is already in the folder that is passed as --data.
            File.WriteAllText(Path.Combine(backend.folder, "renledex.json"), Data.Replace('\'', '"'));
            // Port 0 lets the OS choose a free port, and the bound URL is read back only after
            // StartAsync.
            backend.app = Server.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", backend.folder, "--Logging:LogLevel:Default", "Warning" });
            backend.app.Use(async (context, next) =>
            {
                // ReadFormAsync caches the parsed form on the request, so the endpoint after this
                // middleware can still read it.
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                lock (backend.Requests)
                    backend.Requests.Add((context.Request.Path, form?.ToDictionary(x => x.Key, x => x.Value.ToString())));
                await next();
            });
            await backend.app.StartAsync();
            // Single requires exactly one bound address, and that address holds the real port only
            // once the app is running.
            backend.Params = backend.NewParams(backend.app.Urls.Single());
            return backend;
        }

        /// <summary>Params for the same local database and a server that is not there.</summary>
        public DBManagerParams Down()
        {
            // Binds loopback port 0 to get a free port number, then releases it, so calls to that
            // URL most likely find nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Uses the same DatabasePath as Params, so records cached while the server was up stay
            // readable.
            return NewParams($"http://127.0.0.1:{port}");
        }

        private DBManagerParams NewParams(string url) => new DBManagerParams
        {
            BaseUrl = url,
            Platform = Platform.XAMARIN,
            DatabasePath = Path.Combine(folder, "local.db3")
        };

        public IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(Params);

        /// <summary>
        /// Returns forms in arrival order, so index 0 is the first request to that path. An entry
        /// is null when that request had no form.
        /// </summary>
        public List<Dictionary<string, string>> Posted(string path)
        {
            lock (Requests)
                return Requests.Where(r => r.Path == path).Select(r => r.Form).ToList();
        }

        public async ValueTask DisposeAsync()
        {
            // The server is stopped before the client is disposed, and the client releases
            // local.db3 before the folder holding it is deleted.
            await app.StopAsync();
            await app.DisposeAsync();
            RenleDexSQLClient.GetInstance(Params).DisposeClient();
            Directory.Delete(folder, true);
        }
    }
}
