using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Device;
using Microsoft.AspNetCore.Builder;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Xunit;

namespace EventApp.Tests
{
    [CollectionDefinition("dialogue")]
    public class DialogueCollection : ICollectionFixture<DialogueBackend>
    {
    }

    /// <summary>
    /// The backend stand-in with event 3's dialogues: two top-level cards with a ranking, three folders, a
    /// survey of a ranking step and a card, a ranking behind an access code; Anna and Bo have sessions.
    /// </summary>
    public class DialogueBackend : IAsyncLifetime
    {
        const string Sessions = "{'Sessions': [ { 'Auth': 'anna', 'ParticipantId': 1, 'EventId': 3 }, { 'Auth': 'bo', 'ParticipantId': 2, 'EventId': 3 } ]}";
        const string Dialogues = @"{
 'Notifications': [
  { 'Id': 1, 'EventId': 3, 'Title': 'Welcome', 'NotificationType': 'NoAction', 'SortOrder': 1, 'PublishedUTCDate': '2024-05-01T09:00:00Z', 'Description': 'Doors open at 9.',
    'ImageUrl': 'http://img.test/welcome.png', 'NotificationLinkedItems': [ { 'Id': 1, 'EntityId': 40, 'Type': 0 }, { 'Id': 2, 'EntityId': 50, 'Type': 1 } ] },
  { 'Id': 2, 'EventId': 3, 'Title': 'Rank the talks', 'NotificationType': 'RankingAction', 'SortOrder': 2, 'PublishedUTCDate': '2024-05-03T09:00:00Z', 'EnableClientShowResults': true,
    'Options': [ { 'Id': 21, 'Text': 'Keynote', 'NotificationItemInitialRank': 1 }, { 'Id': 22, 'Text': 'Panel', 'NotificationItemInitialRank': 2 }, { 'Id': 23, 'Text': 'Workshop', 'NotificationItemInitialRank': 3 } ] },
  { 'Id': 3, 'EventId': 3, 'Title': 'Lunch', 'NotificationType': 'NoAction', 'Group': 'Food', 'SortOrder': 3, 'PublishedUTCDate': '2024-05-01T11:00:00Z' },
  { 'Id': 4, 'EventId': 3, 'Title': 'Parking', 'NotificationType': 'NoAction', 'Group': 'Venue', 'SortOrder': 4, 'PublishedUTCDate': '2024-05-02T08:00:00Z' },
  { 'Id': 5, 'EventId': 3, 'Title': 'Trains', 'NotificationType': 'NoAction', 'Group': 'Travel', 'SortOrder': 5, 'PublishedUTCDate': '2024-05-04T08:00:00Z' },
  { 'Id': 7, 'EventId': 3, 'Title': 'Locked poll', 'NotificationType': 'RankingAction', 'Group': 'Venue', 'SortOrder': 7, 'Code': '1234',
    'Options': [ { 'Id': 71, 'Text': 'North', 'NotificationItemInitialRank': 1 }, { 'Id': 72, 'Text': 'South', 'NotificationItemInitialRank': 2 } ] },
  { 'Id': 10, 'EventId': 3, 'Title': 'Feedback', 'NotificationType': 'Questionnaire', 'SortOrder': 6, 'PublishedUTCDate': '2024-05-02T10:00:00Z' },
  { 'Id': 11, 'EventId': 3, 'Title': 'Rank the days', 'NotificationType': 'RankingAction', 'ParentQuestionnaireId': 10, 'SortOrder': 1,
    'Options': [ { 'Id': 111, 'Text': 'Day one', 'NotificationItemInitialRank': 1 }, { 'Id': 112, 'Text': 'Day two', 'NotificationItemInitialRank': 2 } ] },
  { 'Id': 12, 'EventId': 3, 'Title': 'Thank you', 'NotificationType': 'NoAction', 'ParentQuestionnaireId': 10, 'SortOrder': 2 } ],
 'Programs': [ { 'Id': 40, 'EventId': 3, 'Title': 'Opening keynote', 'StartDate': '2024-05-01T09:30:00Z' } ],
 'CustomCategories': [ { 'Id': 50, 'EventId': 3, 'Name': 'Venue map', 'ContentType': 'ExternalUrl', 'ContentUrl': 'http://map.test/' } ]
}";

        readonly string folder = Directory.CreateTempSubdirectory("dialogue-server").FullName;
        WebApplication _server;

        public string Url => _server.Urls.Single();

        public List<string> Requests { get; } = new List<string>();

        public async Task InitializeAsync()
        {
            File.WriteAllText(Path.Combine(folder, "renledex.json"), Sessions.Replace('\'', '"'));
            File.WriteAllText(Path.Combine(folder, "dialogue.json"), Dialogues.Replace('\'', '"'));
            _server = Server.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", folder, "--Logging:LogLevel:Default", "Warning" });
            _server.Use(async (context, next) =>
            {
                lock (Requests)
                    Requests.Add(context.Request.Path);
                await next();
            });
            await _server.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }

        public int Count(string path)
        {
            lock (Requests)
                return Requests.Count(r => r == path);
        }
    }

    /// <summary>
    /// A device of a participant who joined event 3 (app 5, the session token and event id in the secure
    /// storage), its settings pointing at the backend stand-in; the dialogue screen started by intent.
    /// </summary>
    public sealed class DialogueDevice : IDisposable
    {
        public string DataDir { get; } = Directory.CreateTempSubdirectory("dialogue-device").FullName;
        public Host Host { get; }

        public DialogueDevice(DialogueBackend backend, string authToken = "anna", string baseUrl = null)
        {
            Environment.SetEnvironmentVariable("RENLEDEX_BASE_URL", baseUrl ?? backend.Url);
            Environment.SetEnvironmentVariable("STATE_MANAGEMENT_URL", backend.Url + "/");
            Environment.SetEnvironmentVariable("RESULTS_BASE_URL", backend.Url + "/");
            Directory.CreateDirectory(Path.Combine(DataDir, "shared_prefs"));
            Directory.CreateDirectory(Path.Combine(DataDir, "files"));
            File.WriteAllText(Path.Combine(DataDir, "shared_prefs", "AndroidSecureStorage.xml"),
                $"<map><string name=\"CurrentAppId\">5</string><string name=\"5_AuthToken\">{authToken}</string><string name=\"5_GlobalEventId\">3</string></map>");
            Store.InsertOrReplaceRecordWithChildren(new AllEvents { Id = 3, EventCode = "three", Name = "Design Days", IanaTimeZone = "Europe/Amsterdam" });
            Host = new Host(typeof(MyApp).Assembly, DataDir);
        }

        public IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(new DBManagerParams { DatabasePath = Path.Combine(DataDir, "files", "renledex.db3") });

        /// <summary>As a push opens it (pushEvent Push, the dialogue's id), or as a plain start.</summary>
        public string Start(int pushedDialogueId = 0) => Host.Start("DialogActivity", pushedDialogueId == 0
            ? new Dictionary<string, string>()
            : new Dictionary<string, string> { ["pushEvent"] = "Push", ["dialogueId"] = pushedDialogueId.ToString() });

        public Notification Stored(int id) => Store.GetRecordById<Notification>(id).Result;

        public void Dispose()
        {
            Host.Dispose();
            Store.DisposeClient();
        }
    }

    /// <summary>Each job of the dialogue screens through the device stand-in, against the backend stand-in.</summary>
    [Collection("dialogue")]
    public class DialogueTests
    {
        readonly DialogueBackend _backend;

        public DialogueTests(DialogueBackend backend)
        {
            _backend = backend;
        }

        [Fact]
        public void Explore()
        {
            using (var device = new DialogueDevice(_backend))
            {
                Console.WriteLine(device.Start());
            }
        }
    }
}
