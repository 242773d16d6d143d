/*
 * Runs the backend server in-process on a loopback port, with its data files written to a fresh
 * temporary folder. It records every request's path and form fields and builds the example Host
 * signed in with the token of the data's only session. Start writes the data, builds the server,
 * adds the recording middleware and starts listening. Only then does it build the Host against the
 * bound URL and return that Host's first screen. Tests drive the Host through Do and inspect
 * traffic through Posted. DisposeAsync stops the server, disposes the SQL client and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RenleDex.Forms.Example;
using Xunit;

// The pages share Xamarin.Forms' static state (application, DependencyService), so one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenleDex.Forms.Tests
{
    /// <summary>
    /// The backend stand-in on a free loopback port with the test's data, the requests it received
    /// (path and form fields), and the example's host signed in as Anna.
    /// </summary>
    public sealed class Backend : IAsyncDisposable
    {
        /// <summary>
        /// Single quotes keep the JSON readable inside a verbatim string, and Start turns every one
        /// into a double quote, so values cannot contain an apostrophe. Participant 1 owns the one
        /// session, and rules 6 and 7 are the ones the post tests expect to be submitted.
        /// </summary>
        const string People = @"{
 'Sessions': [ { 'Auth': 'anna', 'ParticipantId': 1, 'EventId': 7 } ],
 'Participants': [ { 'Id': 1, 'EventId': 7, 'FirstName': 'Anna', 'LastName': 'Berg' }, { 'Id': 2, 'EventId': 7, 'FirstName': 'Bo', 'LastName': 'Ek' },
                   { 'Id': 3, 'EventId': 7, 'FirstName': 'Cy', 'LastName': 'Dal' } ],
 'GamificationRules': [ { 'Id': 1, 'EventId': 7, 'RuleId': 6, 'Frequency': '0', 'Points': 5 }, { 'Id': 2, 'EventId': 7, 'RuleId': 7, 'Frequency': '0', 'Points': 5 } ]
}";

        /// <summary>
        /// Post p2, by the session's participant, is newer than p1, so it lists first. Its
        /// interactions are two likes by other participants and two comments, the last of them by
        /// the session's own participant.
        /// </summary>
        const string Feed = @"{ 'Posts': [
 { 'FirebaseId': 'p1', 'EventId': 7, 'ParticipantId': 2, 'Comment': 'Bo says hi', 'IsApproved': true, 'ActivityFeedPostTypeId': 1,
   'CreatedOn': '2024-05-01T09:00:00Z', 'Interactions': [] },
 { 'FirebaseId': 'p2', 'EventId': 7, 'ParticipantId': 1, 'Comment': 'Anna asks', 'IsApproved': true, 'ActivityFeedPostTypeId': 1,
   'CreatedOn': '2024-05-01T10:00:00Z', 'Interactions': [
   { 'Id': 1, 'participantId': 2, 'CommentType': 'Like', 'CreatedOn': '2024-05-01T10:05:00Z' },
   { 'Id': 2, 'participantId': 3, 'CommentType': 'Like', 'CreatedOn': '2024-05-01T10:06:00Z' },
   { 'Id': 3, 'participantId': 2, 'CommentType': 'Comment', 'Comment': 'Me too', 'CreatedOn': '2024-05-01T10:07:00Z' },
   { 'Id': 4, 'participantId': 1, 'CommentType': 'Comment', 'Comment': 'My note', 'CreatedOn': '2024-05-01T10:08:00Z' } ] } ] }";

        /// <summary>
        /// Each Backend gets its own temporary folder, created when the object is constructed and
        /// deleted recursively on dispose.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("renledex-forms").FullName;
        WebApplication app;

        /// <summary>
        /// The server's request threads append to this list, so every read and write locks the list
        /// itself.
        /// </summary>
        public List<(string Path, Dictionary<string, string> Form)> Requests { get; } = new List<(string, Dictionary<string, string>)>();
        public string Url { get; private set; }
        public Host Host { get; private set; }
        public string Folder => folder;

        /// <summary>Requests to this path are answered half a second late.</summary>
        public string Slow { get; set; }

        /// <summary>The server started (its participants changed by people, if given), and the example's first screen.</summary>
        public static async Task<(Backend, string)> Start(Func<string, string> people = null)
        {
            var backend = new Backend();
            // people receives the default JSON and returns an edited copy; the quote swap happens
            // after the edit, so edits use single quotes as the default text does.
            File.WriteAllText(Path.Combine(backend.folder, "renledex.json"), (people?.Invoke(People) ?? People).Replace('\'', '"'));
            File.WriteAllText(Path.Combine(backend.folder, "feed.json"), Feed.Replace('\'', '"'));
            // Port 0 lets the system pick a free port, and the real address is read from app.Urls
            // once the server has started.
            backend.app = Server.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", backend.folder, "--Logging:LogLevel:Default", "Warning" });
            backend.app.Use(async (context, next) =>
            {
                // Requests without form content are recorded with a null Form.
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                lock (backend.Requests)
                    backend.Requests.Add((context.Request.Path, form?.ToDictionary(x => x.Key, x => x.Value.ToString())));
                // Slow must equal the path exactly, and the delay comes after the request is
                // recorded.
                if (context.Request.Path == backend.Slow)
                    await Task.Delay(500);
                await next();
            });
            await backend.app.StartAsync();
            // Single throws unless the server bound exactly one URL.
            backend.Url = backend.app.Urls.Single();
            // The Host uses the token of the only session in People and keeps local.db3 in the
            // same temporary folder.
            backend.Host = new Host(backend.Url, "anna", Path.Combine(backend.folder, "local.db3"));
            return (backend, backend.Host.Start());
        }

        /// <summary>Performs the user's actions; the screen after the last.</summary>
        public string Do(params string[] actions)
        {
            // Returns null when no actions are given.
            string screen = null;
            foreach (var action in actions)
                screen = Host.Do(action);
            return screen;
        }

        public List<Dictionary<string, string>> Posted(string path)
        {
            lock (Requests)
                return Requests.Where(r => r.Path == path).Select(r => r.Form).ToList();
        }

        /// <summary>A photo file of the given size in the test's folder.</summary>
        public string Photo(long size)
        {
            var path = Path.Combine(folder, "photo" + size + ".jpg");
            // SetLength makes a file of exactly size bytes without writing any content.
            using (var file = File.Create(path))
                file.SetLength(size);
            return path;
        }

        public async ValueTask DisposeAsync()
        {
            // The server stops first, and the SQL client is disposed before the recursive delete
            // of the folder that also holds local.db3.
            await app.StopAsync();
            await app.DisposeAsync();
            RenleDex.Standard.DB.RenleDexSQLClient.GetInstance(Host.Services.Params).DisposeClient();
            Directory.Delete(folder, true);
        }
    }
}
