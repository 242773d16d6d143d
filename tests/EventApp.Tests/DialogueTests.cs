/*
 * Drives the dialogue screens end to end. A shared server fixture serves sessions and dialogue
 * records from JSON files and logs every request path. Each test builds a device with its own data
 * folder and secure storage, sends it text commands through the host, and checks the screen text,
 * the local store and the request counts. The constructor of a device points three environment
 * variables at the fixture before it creates its host. Answers and read marks that a test sends to
 * the server stay there, so a later test with the same session token sees them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Device;
using Microsoft.AspNetCore.Builder;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Xunit;

namespace EventApp.Tests
{
    /// <summary>
    /// Every class with this collection name shares one DialogueBackend for the run.
    /// </summary>
    [CollectionDefinition("dialogue")]
    public class DialogueCollection : ICollectionFixture<DialogueBackend>
    {
    }

    /// <summary>
    /// The backend stand-in with event 3's dialogues: two top-level cards with a ranking, three folders, a
    /// survey of a ranking step and three cards, a ranking behind an access code; five participants have sessions.
    /// </summary>
    public class DialogueBackend : IAsyncLifetime
    {
        /// <summary>
        /// Five sessions, all in event 3, so the tests can spread their answers and read marks over
        /// separate participants.
        /// </summary>
        const string Sessions = "{'Sessions': [ { 'Auth': 'anna', 'ParticipantId': 1, 'EventId': 3 }, { 'Auth': 'bo', 'ParticipantId': 2, 'EventId': 3 }, "
            + "{ 'Auth': 'cy', 'ParticipantId': 3, 'EventId': 3 }, { 'Auth': 'dan', 'ParticipantId': 4, 'EventId': 3 }, { 'Auth': 'eve', 'ParticipantId': 5, 'EventId': 3 } ]}";
        /// <summary>
        /// An item with a ParentQuestionnaireId is a survey step and is not shown on the list. A
        /// Group puts an item in that folder, and a Code makes the item ask for an access code
        /// first. The survey steps are ordered by SortOrder, so id 12 (SortOrder 4) comes last,
        /// after 13 and 14.
        /// </summary>
        const string Dialogues = @"{
 'Notifications': [
  { 'Id': 1, 'EventId': 3, 'Title': 'Welcome', 'NotificationType': 'NoAction', 'SortOrder': 1, 'PublishedUTCDate': '2024-05-01T09:00:00Z', 'Description': 'Doors open at 9.',
    'ImageUrl': 'http://img.test/welcome.png', 'NotificationLinkedItems': [ { 'Id': 1, 'EntityId': 40, 'Type': 0 }, { 'Id': 2, 'EntityId': 50, 'Type': 1 } ] },
  { 'Id': 2, 'EventId': 3, 'Title': 'Rank the talks', 'NotificationType': 'RankingAction', 'SortOrder': 2, 'PublishedUTCDate': '2024-05-03T09:00:00Z', 'EnableClientShowResults': true,
    'Options': [ { 'Id': 21, 'Text': 'Keynote', 'NotificationItemInitialRank': 1 }, { 'Id': 22, 'Text': 'Panel', 'NotificationItemInitialRank': 2 }, { 'Id': 23, 'Text': 'Workshop', 'NotificationItemInitialRank': 3 } ] },
  { 'Id': 3, 'EventId': 3, 'Title': 'Lunch', 'NotificationType': 'NoAction', 'Group': 'Food', 'SortOrder': 3, 'PublishedUTCDate': '2024-05-01T11:00:00Z' },
  { 'Id': 4, 'EventId': 3, 'Title': 'Parking', 'NotificationType': 'NoAction', 'Group': 'Venue', 'SortOrder': 4, 'PublishedUTCDate': '2024-05-02T08:00:00Z' },
  { 'Id': 5, 'EventId': 3, 'Title': 'Trains', 'NotificationType': 'NoAction', 'Group': 'Travel', 'SortOrder': 5, 'PublishedUTCDate': '2024-05-04T08:00:00Z' },
  { 'Id': 7, 'EventId': 3, 'Title': 'Locked poll', 'NotificationType': 'RankingAction', 'Group': 'Venue', 'SortOrder': 7, 'Code': '1234', 'PublishedUTCDate': '2024-05-01T07:00:00Z', 'Description': 'One\nTwo\nSix\nTen',
    'Options': [ { 'Id': 71, 'Text': 'North', 'NotificationItemInitialRank': 1 }, { 'Id': 72, 'Text': 'South', 'NotificationItemInitialRank': 2 } ] },
  { 'Id': 10, 'EventId': 3, 'Title': 'Feedback', 'NotificationType': 'Questionnaire', 'SortOrder': 6, 'PublishedUTCDate': '2024-05-02T10:00:00Z' },
  { 'Id': 11, 'EventId': 3, 'Title': 'Rank the days', 'NotificationType': 'RankingAction', 'ParentQuestionnaireId': 10, 'SortOrder': 1,
    'Options': [ { 'Id': 111, 'Text': 'Day one', 'NotificationItemInitialRank': 1 }, { 'Id': 112, 'Text': 'Day two', 'NotificationItemInitialRank': 2 } ] },
  { 'Id': 13, 'EventId': 3, 'Title': 'Venue tips', 'NotificationType': 'NoAction', 'ParentQuestionnaireId': 10, 'SortOrder': 2,
    'NotificationLinkedItems': [ { 'Id': 3, 'EntityId': 50, 'Type': 1 } ] },
  { 'Id': 14, 'EventId': 3, 'Title': 'Almost done', 'NotificationType': 'NoAction', 'ParentQuestionnaireId': 10, 'SortOrder': 3 },
  { 'Id': 12, 'EventId': 3, 'Title': 'Thank you', 'NotificationType': 'NoAction', 'ParentQuestionnaireId': 10, 'SortOrder': 4 } ],
 'Programs': [ { 'Id': 40, 'EventId': 3, 'Title': 'Opening keynote', 'StartDate': '2024-05-01T09:30:00Z' } ],
 'CustomCategories': [ { 'Id': 50, 'EventId': 3, 'Name': 'Venue map', 'ContentType': 'ExternalUrl', 'ContentUrl': 'http://map.test/' } ]
}";

        /// <summary>
        /// A temporary folder for each fixture instance, created at construction.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("dialogue-server").FullName;
        WebApplication _server;

        /// <summary>
        /// Read after StartAsync, this is the bound loopback address with the port the operating
        /// system chose.
        /// </summary>
        public string Url => _server.Urls.Single();

        /// <summary>
        /// Only request paths, in arrival order. The list is locked on itself because the server
        /// handles requests on other threads.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public async Task InitializeAsync()
        {
            File.WriteAllText(Path.Combine(folder, "renledex.json"), Sessions.Replace('\'', '"'));
            File.WriteAllText(Path.Combine(folder, "dialogue.json"), Dialogues.Replace('\'', '"'));
            _server = Server.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", folder, "--Logging:LogLevel:Default", "Warning" });
            // Logs the path before the request goes on, so every request that reaches the server
            // is counted, whatever the result.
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

        /// <summary>
        /// Counts requests with exactly this path. Tests take the count before and after an action,
        /// because earlier tests on the shared fixture have already added to it.
        /// </summary>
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

        /// <summary>
        /// The environment variables must be set before the host is created. baseUrl, when given,
        /// replaces only the main address, while the state and results addresses always point at
        /// the fixture and end in a slash.
        /// </summary>
        public DialogueDevice(DialogueBackend backend, string authToken = "anna", string baseUrl = null)
        {
            Environment.SetEnvironmentVariable("RENLEDEX_BASE_URL", baseUrl ?? backend.Url);
            Environment.SetEnvironmentVariable("STATE_MANAGEMENT_URL", backend.Url + "/");
            Environment.SetEnvironmentVariable("RESULTS_BASE_URL", backend.Url + "/");
            Directory.CreateDirectory(Path.Combine(DataDir, "shared_prefs"));
            Directory.CreateDirectory(Path.Combine(DataDir, "files"));
            // The stored event id 3 and the token are what the dialogue screen loads for, under
            // app id 5.
            File.WriteAllText(Path.Combine(DataDir, "shared_prefs", "AndroidSecureStorage.xml"),
                $"<map><string name=\"CurrentAppId\">5</string><string name=\"5_AuthToken\">{authToken}</string><string name=\"5_GlobalEventId\">3</string></map>");
            Store.InsertOrReplaceRecordWithChildren(new AllEvents { Id = 3, EventCode = "three", Name = "Design Days", IanaTimeZone = "Europe/Amsterdam" });
            // The application record carries the top bar colours.
            Store.InsertOrReplaceRecordWithChildren(new ApplicationInformation { appid = 5, colorProfile = new ColorProfile { TopNavBackgroundColor = "#1A237E", TopNavForegroundColor = "#FFFFFF" } });
            Host = new Host(typeof(MyApp).Assembly, DataDir);
        }

        public IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(new DBManagerParams { DatabasePath = Path.Combine(DataDir, "files", "renledex.db3") });

        /// <summary>As a push opens it (pushEvent Push, the dialogue's id), or as a plain start.</summary>
        public string Start(int pushedDialogueId = 0) => Host.Start("DialogActivity", pushedDialogueId == 0
            ? new Dictionary<string, string>()
            : new Dictionary<string, string> { ["pushEvent"] = "Push", ["dialogueId"] = pushedDialogueId.ToString() });

        /// <summary>
        /// Blocks on the store's task and returns the notification as the device saved it, so tests
        /// can check its read and answered flags.
        /// </summary>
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

        /// <summary>
        /// Sleeps first, so changes that the screen makes a while after an action have happened
        /// before the screen is read.
        /// </summary>
        static string Screen(DialogueDevice device, int wait = 0)
        {
            System.Threading.Thread.Sleep(wait);
            return device.Host.Do("screen");
        }

        /// <summary>
        /// Checks the main list layout and that a fetch is made only when the last one is more than
        /// 15 minutes old.
        /// </summary>
        [Fact]
        public void MainList_ShowsItemsAndTwoFoldersWithViewAll_AndFetchesOnlyWhenOlderThan15Minutes()
        {
            using (var device = new DialogueDevice(_backend, "anna"))
            {
                // Taken before the start, because earlier tests on the shared fixture may already
                // have fetched.
                int fetched = _backend.Count("/Dialogue/GetNotifications");
                var list = device.Start();
                Assert.Contains("TextView #txtHeading \"Dialogue\"", list);
                Assert.Contains("TextView #ItemTitle \"Welcome\"", list);
                Assert.Contains("TextView #ItemTitle \"Feedback\"", list);
                Assert.DoesNotContain("Thank you", list);
                // Three groups exist but the list shows only two folders. That is why Travel is
                // absent and View all is offered.
                Assert.Contains("TextView #txtShowFolderLevel \"Folders (2 of 3)\"", list);
                Assert.Contains("TextView #FolderTitle \"Venue\"", list);
                Assert.DoesNotContain("Travel", list);
                Assert.Contains("TextView #txtViewAll \"View all\"", list);
                Assert.Contains("SlidingMenu #slidingMenu menu open", device.Host.Do("tap txtSliderIcon"));
                // The first start made exactly one fetch.
                Assert.Equal(fetched + 1, _backend.Count("/Dialogue/GetNotifications"));

                // Leaving and starting again within the window reads the local store, so the count
                // stays the same.
                device.Host.Do("back");
                device.Start();
                Assert.Equal(fetched + 1, _backend.Count("/Dialogue/GetNotifications"));

                // The time of the last fetch is kept under the event id 3. Setting it 16 minutes
                // back puts it past the 15-minute window, so the next start fetches again and the
                // count becomes fetched + 2.
                var time = device.Store.GetRecordById<RequestedTimeUtility>(3).Result;
                time.LastNotificationRequestTime = DateTime.UtcNow.AddMinutes(-16);
                device.Store.UpdateRecord(time);
                device.Host.Do("back");
                Assert.Contains("Welcome", device.Start());
                Assert.Equal(fetched + 2, _backend.Count("/Dialogue/GetNotifications"));
            }
        }

        /// <summary>
        /// Checks the offline start with Retry, and that pull-to-refresh shows an answer given from
        /// somewhere else.
        /// </summary>
        [Fact]
        public void MainList_PullToRefresh_ShowsWhatWasAnsweredElsewhere_AndOfflineOffersRetry()
        {
            using (var other = new DialogueDevice(_backend, "bo"))
            {
                // Started with the network off, the screen shows only the no-connection message.
                // After the network is back on, Retry loads the list.
                other.Host.Do("network off");
                var offline = other.Start();
                Assert.Contains("TextView \"No internet connection.\"", offline);
                Assert.DoesNotContain("Welcome", offline);
                other.Host.Do("network on");
                Assert.Contains("TextView #ItemTitle \"Rank the talks\"", other.Host.Do("tap Retry"));
            }
            // A new device with a new data folder, so its list comes from the server and not from
            // the previous device's store.
            using (var device = new DialogueDevice(_backend, "bo"))
            {
                Assert.DoesNotContain("TextView #ItemState \"Answered\"", device.Start());
                // Submits a ranking for item 2 directly through the helper, with a separate
                // database file, so only the server learns of the answer.
                Assert.Equal(ResponseStatus.Success, EventApp.HelperClasses.DialogueHelper.SubmitOptionsDialogueReponse("bo", DialoguesItemType.RankingAction,
                    new List<NotificationOption> { new NotificationOption { Id = 21, NotificationId = 2, NotificationItemGivenRank = 1 } }, new DBManagerParams { BaseUrl = _backend.Url, DatabasePath = Path.Combine(device.DataDir, "other.db3") }).Result);
                // Pull-to-refresh fetches again, and the item now shows as answered, under its
                // published time.
                var refreshed = device.Host.Do("refresh swipeRefresher");
                Assert.Contains("TextView #ItemTitle \"Rank the talks\"\n            TextView #ItemTime \"3 May 2024, 09:00\"\n            TextView #ItemState \"Answered\"", refreshed);
            }
        }

        /// <summary>
        /// Checks the filter and sort sheet: apply, cancel with the cross, reset and Clear filter,
        /// together with the red dot.
        /// </summary>
        [Fact]
        public void FilterAndSortSheet_FiltersSorts_ResetsAndCrossRestores_WithRedDotAndClearFilter()
        {
            using (var device = new DialogueDevice(_backend, "cy"))
            {
                device.Start();
                // Opening Welcome marks it answered, so the Answered filter has exactly one
                // top-level item to show.
                device.Host.Do("tap Welcome");
                device.Host.Do("back");
                var sheet = device.Host.Do("tap txtFilter");
                Assert.Contains("RadioButton #filter_all \"All\" checked", sheet);
                device.Host.Do("tap Answered");
                // An applied filter shows the red dot and Clear filter and hides the folders.
                var answered = device.Host.Do("tap apply_button");
                Assert.Contains("ImageView #filterRedDot", answered);
                Assert.Contains("TextView #txtClearFilter \"Clear filter\"", answered);
                Assert.Contains("TextView #ItemTitle \"Welcome\"", answered);
                Assert.DoesNotContain("Rank the talks", answered);
                Assert.DoesNotContain("FolderTitle", answered);

                device.Host.Do("tap txtFilter");
                device.Host.Do("tap All");
                device.Host.Do("tap Newest first");
                var newest = device.Host.Do("tap apply_button");
                // Newest first orders the items by published time, newest first: Rank the talks,
                // then Feedback, then Welcome.
                Assert.True(newest.IndexOf("\"Rank the talks\"") < newest.IndexOf("\"Feedback\"") && newest.IndexOf("\"Feedback\"") < newest.IndexOf("\"Welcome\""));
                // A sort other than the default keeps the red dot, but Clear filter appears only
                // while a filter is set.
                Assert.Contains("ImageView #filterRedDot", newest);
                Assert.DoesNotContain("txtClearFilter", newest);

                device.Host.Do("tap txtFilter");
                device.Host.Do("tap Not answered");
                // The cross closes the sheet without applying the new choice, so the list keeps
                // Newest first and the sheet shows the applied settings again.
                var restored = device.Host.Do("tap crossImage");
                Assert.True(restored.IndexOf("\"Feedback\"") < restored.IndexOf("\"Welcome\""));
                var sheet2 = device.Host.Do("tap txtFilter");
                Assert.Contains("RadioButton #filter_all \"All\" checked", sheet2);
                Assert.Contains("RadioButton #sort_published \"Newest first\" checked", sheet2);
                // Reset goes back to All and the default order, which puts Welcome before Rank the
                // talks again, and the dot disappears.
                var reset = device.Host.Do("tap reset_button");
                Assert.True(reset.IndexOf("\"Welcome\"") < reset.IndexOf("\"Rank the talks\""));
                Assert.DoesNotContain("filterRedDot", reset);

                device.Host.Do("tap txtFilter");
                device.Host.Do("tap Answered");
                device.Host.Do("tap apply_button");
                // Clear filter removes the filter straight from the list, without opening the
                // sheet, and the dot goes with it.
                var cleared = device.Host.Do("tap txtClearFilter");
                Assert.Contains("TextView #ItemTitle \"Rank the talks\"", cleared);
                Assert.DoesNotContain("txtClearFilter", cleared);
                Assert.DoesNotContain("filterRedDot", cleared);
            }
        }

        /// <summary>
        /// Checks the folder list and a folder's items, and which screen a pushed dialogue id
        /// opens.
        /// </summary>
        [Fact]
        public void Folders_ListAllFoldersAndTheirItems_AndAPushOpensItsFolderItemOrTopLevelItem()
        {
            using (var device = new DialogueDevice(_backend, "dan"))
            {
                device.Start();
                // View all lists every folder with its item count. Travel holds one item.
                var folders = device.Host.Do("tap View all");
                Assert.Contains("TextView #FolderTitle \"Travel\"\n          TextView #FolderCount \"(1)\"", folders);
                // A folder shows only its own items, including the item that asks for a code.
                var venue = device.Host.Do("tap Venue");
                Assert.Contains("TextView #TxtViewTitle \"Venue\"", venue);
                Assert.Contains("TextView #ItemTitle \"Parking\"", venue);
                Assert.Contains("TextView #ItemTitle \"Locked poll\"", venue);
                Assert.DoesNotContain("Travel", venue);
                // Back goes up one level each time: from a folder to the folder list, then from
                // the folder list to the main list.
                Assert.Contains("TextView #FolderTitle \"Travel\"", device.Host.Do("tap TxtBackIcon"));
                Assert.Contains("TextView #txtViewAll", device.Host.Do("tap TxtBackIcon"));
            }
            // A foldered item, an item from a different folder and a top-level item: a push with
            // each of these ids opens that item's card in the pager.
            foreach (var (pushed, title) in new[] { (3, "Lunch"), (5, "Trains"), (1, "Welcome") })
                using (var device = new DialogueDevice(_backend, "dan"))
                {
                    var opened = device.Start(pushed);
                    Assert.Contains("TextView #TitleTxt \"" + title + "\"", opened);
                    Assert.Contains("ViewPager2 #ViewPager", opened);
                }
            using (var device = new DialogueDevice(_backend, "dan"))
            {
                // Item 99 exists only in the local store and belongs to event 4. A push with its
                // id opens the folder named by its Group instead of a card.
                device.Store.InsertOrReplaceRecordWithChildren(new Notification { Id = 99, eventId = 4, Title = "Old event's note", NotificationType = "NoAction", Group = "Venue" });
                var folder = device.Start(99);
                Assert.Contains("TextView #TxtViewTitle \"Venue\"", folder);
                Assert.Contains("TextView #ItemTitle \"Parking\"", folder);
            }
        }

        /// <summary>
        /// Checks that an information card is marked read and answered, opens its linked items and
        /// its image, and still shows its links after the event record is gone.
        /// </summary>
        [Fact]
        public async Task InformationCard_IsMarkedReadAndAnswered_OpensItsLinkedItems_AndItsImage()
        {
            using (var device = new DialogueDevice(_backend, "eve"))
            {
                device.Start();
                var card = device.Host.Do("tap Welcome");
                Assert.Contains("TextView #DescriptionView \"Doors open at 9.\"", card);
                // A program link shows its title and start time. A category link shows only its
                // name.
                Assert.Contains("TextView #LinkedTitle \"Opening keynote\"\n                TextView #LinkedTime \"1 May 2024, 09:30\"", card);
                Assert.Contains("TextView #LinkedTitle \"Venue map\"", card);
                // Opening the card sets both flags locally, and the request below shows that the
                // read id also reached the state server for this session.
                Assert.True(device.Stored(1).IsRead && device.Stored(1).IsAnswered);
                using (var http = new HttpClient())
                    Assert.Contains("\"readIds\":[1]", await http.GetStringAsync(_backend.Url + "/UserState/GetUserState?auth=eve"));

                // A program link opens program details, with the program id as an int extra.
                Assert.StartsWith("[ProgramDetailsSingleActivity]", device.Host.Do("tap Opening keynote"));
                Assert.Equal(40, device.Host.Activity.Intent.GetIntExtra("ProgramId", 0));
                device.Host.Do("back");
                // A category link passes its id, title and content URL to the information details
                // screen.
                Assert.StartsWith("[InformationDetailsSingleActivity]", device.Host.Do("tap Venue map"));
                var intent = device.Host.Activity.Intent;
                Assert.Equal((50, "Venue map", "http://map.test/"), (intent.GetIntExtra("subId", 0), intent.GetStringExtra("InfoTitle"), intent.GetStringExtra("ExternalUrl")));
                device.Host.Do("back");

                // The main image opens full screen without the description, and the cross goes
                // back to the card.
                var image = device.Host.Do("tap MainImageView");
                Assert.Contains("TouchImageView #dialogImageDetailScreenImageView image=http://img.test/welcome.png", image);
                Assert.DoesNotContain("DescriptionView", image);
                Assert.Contains("TextView #DescriptionView", device.Host.Do("tap dialogCrossButton"));
                Assert.Contains("TextView #ItemTitle \"Welcome\"\n            TextView #ItemTime \"1 May 2024, 09:00\"\n            TextView #ItemState \"Answered\"", device.Host.Do("tap TxtBackIcon"));
            }
            using (var device = new DialogueDevice(_backend, "eve"))
            {
                // After the event record is deleted from the store, the card still lists its
                // linked program.
                device.Store.DeleteRecordById<AllEvents>(3);
                device.Start();
                Assert.Contains("TextView #LinkedTitle \"Opening keynote\"", device.Host.Do("tap Welcome"));
            }
        }

        /// <summary>
        /// Checks reordering, submitting, editing and cancelling a ranking, the results view, and
        /// the access code prompt.
        /// </summary>
        [Fact]
        public async Task RankingCard_ReordersSubmitsEditsAndCancels_ShowsResults_AndAsksForItsAccessCode()
        {
            using (var device = new DialogueDevice(_backend, "anna"))
            {
                device.Start();
                device.Host.Do("tap Rank the talks");
                // Dragging Workshop to position 1 puts it above Keynote.
                var moved = device.Host.Do("drag Workshop 1");
                Assert.True(moved.IndexOf("\"Workshop\"") < moved.IndexOf("\"Keynote\""));
                Assert.Contains("Your response was recorded.", device.Host.Do("tap submitButton"));
                // After the submit and the wait, the card shows the results web view, whose URL is
                // built from the results address, dialogue id 2 and the session token.
                var results = Screen(device, 1200);
                Assert.Contains("WebView #mainWeb url=" + _backend.Url + "/api/GetResultsClient/Dialogue/2/anna", results);
                Assert.DoesNotContain("cardview_front", results);
                using (var http = new HttpClient())
                    Assert.Matches("Workshop: 1\\.0.*Keynote", await http.GetStringAsync(_backend.Url + "/api/GetResultsClient/Dialogue/2/anna"));
                // The local given ranks order the options as 23, 21, 22: Workshop first, and
                // Keynote and Panel keep their order.
                Assert.Equal(new[] { 23, 21, 22 }, device.Store.GetRecords<NotificationOption>(x => x.NotificationId == 2).Result.OrderBy(x => x.NotificationItemGivenRank).Select(x => x.Id));

                // View question turns the card back to its front, which now offers Edit instead of
                // a submit.
                device.Host.Do("tap View question");
                var question = Screen(device, 1200);
                Assert.Contains("Button #submitButton \"Edit\"", question);
                Assert.DoesNotContain("cardview_back", question);
                device.Host.Do("tap Edit");
                device.Host.Do("drag Panel 1");
                // Cancel drops the drag of Panel, so the submitted order Workshop, Keynote, Panel
                // stays.
                var cancelled = device.Host.Do("tap CANCEL");
                Assert.True(cancelled.IndexOf("\"Workshop\"") < cancelled.IndexOf("\"Keynote\"") && cancelled.IndexOf("\"Keynote\"") < cancelled.IndexOf("\"Panel\""));
                Assert.Contains("WebView #mainWeb", device.Host.Do("tap View results"));
                // Back after the delay shows the item as answered on the list.
                Assert.Contains("TextView #ItemState \"Answered\"", Back(device, 1200));

                device.Host.Do("tap View all");
                device.Host.Do("tap Venue");
                device.Host.Do("tap Locked poll");
                // A wrong code shows a toast and keeps the options hidden. The right code opens
                // the card.
                device.Host.Do("type accessCodeEditText 4321");
                var wrong = device.Host.Do("tap accessCodeSubmitButton");
                Assert.Contains("toast: The access code is not correct.", wrong);
                Assert.DoesNotContain("North", wrong);
                device.Host.Do("type accessCodeEditText 1234");
                var open = device.Host.Do("tap accessCodeSubmitButton");
                Assert.Contains("TextView #TitleTextView \"North\"", open);
                // The four-line description is cut to its first two lines, followed by a show-more
                // marker.
                Assert.Contains("TextView #InfoTextView \"One\\nTwo\\n ...show more\"", open);
                Assert.DoesNotContain("accessCodeLayout", open);
                // Unlocking the item also marks it read.
                Assert.True(device.Stored(7).IsRead);
            }
        }

        /// <summary>
        /// Works like Screen: it waits before going back, so delayed changes on the card have
        /// happened first.
        /// </summary>
        static string Back(DialogueDevice device, int wait)
        {
            System.Threading.Thread.Sleep(wait);
            return device.Host.Do("tap TxtBackIcon");
        }

        /// <summary>
        /// Checks moving back and forth through the survey steps, and the offline Finish with
        /// Retry.
        /// </summary>
        [Fact]
        public void Survey_StepsBackAndForth_AndFinishSubmitsTheResponses_RetryingWhenOffline()
        {
            using (var device = new DialogueDevice(_backend, "bo"))
            {
                device.Start();
                var first = device.Host.Do("tap Feedback");
                Assert.Contains("TextView #TxtHeading \"Feedback\"", first);
                // The first of four steps. The count comes from the four notifications whose
                // ParentQuestionnaireId is 10.
                Assert.Contains("TextView #txtPosition \"1\"", first);
                Assert.Contains("TextView #txtCount \"/4\"", first);
                Assert.DoesNotContain("viewResponseButton", first);
                device.Host.Do("drag Day two 1");
                var second = device.Host.Do("tap NEXT");
                // NEXT moves to step 2, which also shows its linked category.
                Assert.Contains("TextView #TitleTxt \"Venue tips\"", second);
                Assert.Contains("TextView #TxtPosition \"2\"", second);
                Assert.Contains("TextView #LinkedTitle \"Venue map\"", second);
                // Previous goes back to the ranking step. From there three NEXTs reach steps 2, 3
                // and 4, and step 4 shows FINISH.
                Assert.Contains("TextView #TittleTextView \"Rank the days\"", device.Host.Do("tap Previous"));
                device.Host.Do("tap NEXT");
                device.Host.Do("tap NEXT");
                var last = device.Host.Do("tap NEXT");
                Assert.Contains("TextView #TitleTxt \"Thank you\"", last);
                Assert.Contains("TextView #TxtPosition \"4\"", last);
                Assert.Contains("Button #SubmitButton \"FINISH\"", last);

                // The count shows that exactly one submit reaches the server, because the offline
                // attempt never arrives.
                int sent = _backend.Count("/Dialogue/SubmitSurveyResponse");
                device.Host.Do("network off");
                Assert.Contains("TextView \"No internet connection. Please try again.\"", device.Host.Do("tap FINISH"));
                device.Host.Do("network on");
                var done = device.Host.Do("tap Retry");
                Assert.Contains("Your responses were sent.", done);
                Assert.Contains("TextView #ItemTitle \"Feedback\"", done);
                Assert.Equal(sent + 1, _backend.Count("/Dialogue/SubmitSurveyResponse"));
                // The wait lets the local updates after the send finish before the store is
                // checked.
                Screen(device, 3300);
                Assert.True(device.Stored(10).IsAnswered);
                // The ranking step keeps the order it was dragged into: Day two (112) before Day
                // one (111).
                Assert.Equal(new[] { 112, 111 }, device.Store.GetRecords<NotificationOption>(x => x.NotificationId == 11).Result.OrderBy(x => x.NotificationItemGivenRank).Select(x => x.Id));
            }
        }

        /// <summary>
        /// Checks that an item read on one device shows as read on another device of the same
        /// session, through the state server.
        /// </summary>
        [Fact]
        public void ReadOnOneDevice_IsReadOnAnother_ThroughTheStateServer()
        {
            using (var first = new DialogueDevice(_backend, "cy"))
            {
                first.Start();
                first.Host.Do("tap View all");
                first.Host.Do("tap Venue");
                // Opening Parking on the first device sends its read id to the state server before
                // that device is disposed.
                first.Host.Do("tap Parking");
            }
            // A new data folder with the same session, so the read state can only come from the
            // server.
            using (var second = new DialogueDevice(_backend, "cy"))
            {
                second.Start();
                second.Host.Do("tap View all");
                Assert.Contains("TextView #ItemTitle \"Parking\"\n        TextView #ItemTime \"2 May 2024, 08:00\"\n        TextView #ItemState \"Answered\"", second.Host.Do("tap Venue"));
                Assert.True(second.Stored(4).IsRead);
            }
        }

        /// <summary>
        /// Checks that a survey submit fails when it holds a response that is not one of its steps,
        /// and is refused for a session the server doesn't know.
        /// </summary>
        [Fact]
        public async Task Survey_OnlyItsOwnStepsAreTaken_AndAResponseWithoutASessionIsRefused()
        {
            // A store in a new temporary folder, outside any device, pointing at the server.
            var store = new DBManagerParams { BaseUrl = _backend.Url, DatabasePath = Path.Combine(Directory.CreateTempSubdirectory("survey").FullName, "s.db3") };
            var options = new List<NotificationOption> { new NotificationOption { Id = 21, NotificationId = 2, NotificationItemGivenRank = 1 } };
            var survey = new RenleDex.Standard.ViewModels.Dialogues.SurveyManager(10, store);
            // Item 2 is not a step of survey 10, so a submit that carries its response fails, even
            // for a valid session.
            survey.AddOrUpdateResponse(2, DialoguesItemType.RankingAction, options);
            Assert.Equal(ResponseStatus.Failed, await survey.SubmitSurveyResponse("dan"));
            // A session the server doesn't know is refused, both for an empty survey and for a
            // single ranking response.
            Assert.Equal(ResponseStatus.UnAuthorized, await new RenleDex.Standard.ViewModels.Dialogues.SurveyManager(10, store).SubmitSurveyResponse("nobody"));
            Assert.Equal(ResponseStatus.UnAuthorized, await EventApp.HelperClasses.DialogueHelper.SubmitOptionsDialogueReponse("nobody", DialoguesItemType.RankingAction, options, store));
        }

        /// <summary>
        /// Checks that coming back to a survey step from a linked item, then tapping NEXT, moves on
        /// by exactly one step.
        /// </summary>
        [Fact]
        public void Survey_AStepShownAgainAfterALinkedItem_MovesOnOneStep()
        {
            using (var device = new DialogueDevice(_backend, "eve"))
            {
                device.Start();
                device.Host.Do("tap Feedback");
                device.Host.Do("tap NEXT");
                // Leaving the survey for the linked category and going back shows step 2 again.
                // NEXT then moves to step 3 and no further.
                Assert.StartsWith("[InformationDetailsSingleActivity]", device.Host.Do("tap Venue map"));
                Assert.Contains("TextView #TitleTxt \"Venue tips\"", device.Host.Do("back"));
                var next = device.Host.Do("tap NEXT");
                Assert.Contains("TextView #TitleTxt \"Almost done\"", next);
                Assert.Contains("TextView #TxtPosition \"3\"", next);
            }
        }
    }
}
