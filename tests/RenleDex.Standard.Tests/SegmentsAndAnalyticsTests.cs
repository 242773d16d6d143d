/*
 * Tests SegmentsAPI and AnalyticsClient against the seeded backend. Answering the single segment
 * question marks segments as complete. Completing them clears questions and unanswered
 * notifications and resets the stored notification time. Usage tracking is queued in the local
 * database and posted in batches. A batch is removed only after it has been posted successfully.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Analytics;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using Xunit;

namespace RenleDex.Standard.Tests
{
    public class SegmentsAndAnalyticsTests
    {
        [Fact]
        public async Task SegmentResponse_CompletesSegments_AndDropsUnansweredDialogues()
        {
            await using var backend = await Backend.Start();
            var api = SegmentsAPI.GetInstance(backend.Params);
            // One answered and one unanswered notification, and a current NotificationDatetime for
            // event 7, set up so the effects of completing segments can be seen.
            backend.Store.AddRecord(new Notification { Id = 1, IsAnswered = true });
            backend.Store.AddRecord(new Notification { Id = 2, IsAnswered = false });
            backend.Store.AddRecord(new RequestedTimeUtility { eventid = 7, NotificationDatetime = DateTime.UtcNow });

            var question = Assert.Single((await api.GetParticipantSegmentQuestions("anna+1/=")).Questions);
            Assert.Equal("Your role?: Speaker/Guest", $"{question.Question}: {string.Join("/", question.Options)}");
            SegmentResponseObject Answer(string option) => new SegmentResponseObject { Responses = new List<SegmentResponse> { new SegmentResponse { QuestionId = question.Id, Option = option } } };
            // Only an offered option is taken.
            Assert.False(await api.SendSegmentsResponse("anna+1/=", 7, Answer("Chair")));
            // The rejected answer leaves the segments incomplete.
            Assert.False(await api.CheckSegmentsCompletedStatus("anna+1/="));
            Assert.True(await api.SendSegmentsResponse("anna+1/=", 7, Answer("Guest")));
            // Index 1 because the rejected Chair answer was also posted, as request 0.
            var posted = backend.Posted("/Participant/SegmentResponse")[1];
            // Responses are posted as indexed form fields of the form Responses[i].QuestionId and
            // Responses[i].Option.
            Assert.Equal(("1", "Guest"), (posted["Responses[0].QuestionId"], posted["Responses[0].Option"]));
            Assert.True(await api.CheckSegmentsCompletedStatus("anna+1/="));
            Assert.Empty((await api.GetParticipantSegmentQuestions("anna+1/=")).Questions);

            // Completing the segments removes only the unanswered notification, Id 2.
            Assert.Equal(new[] { 1 }, (await backend.Store.GetRecords<Notification>()).Select(n => n.Id));
            // The notification time for event 7 is reset to a fixed value.
            Assert.Equal(new DateTime(2000, 1, 1), (await backend.Store.GetRecordById<RequestedTimeUtility>(7)).NotificationDatetime);
        }

        [Fact]
        public async Task Tracking_QueuesUsage_AndSyncPostsBatchesOf50ThenClearsThem()
        {
            await using var backend = await Backend.Start();
            var analytics = AnalyticsClient.Instance;
            // App id 3 is stored on every queued UsageData record.
            analytics.Init(backend.Params, 3);
            // 119 program views plus the one view-appear below give 120 queued records.
            for (int i = 0; i < 119; i++)
                analytics.TrackProgramView(i, "bo");
            await analytics.TrackViewAppear("Program", 7, "bo");
            var queued = await backend.Store.GetRecords<UsageData>();
            Assert.Equal(120, queued.Count);
            // The last record comes from TrackViewAppear: Action List, Type Program, and the event
            // id as a string.
            Assert.Equal(("List", "Program", "7", 3), (queued[119].Action, queued[119].Type, queued[119].ItemId, queued[119].AppId));

            // A failed post keeps its batch queued.
            analytics.Init(backend.Down(), 3);
            await analytics.SyncUsageDataToServer();
            Assert.Equal(120, (await backend.Store.GetRecords<UsageData>()).Count);

            analytics.Init(backend.Params, 3);
            await analytics.SyncUsageDataToServer();
            var posts = backend.Posted("/Analytics/ReportUsageData");
            // Each form is counted by its keys ending in "].Action", one key per record, so 120
            // records go out as 50, 50 and 20.
            Assert.Equal(new[] { 50, 50, 20 }, posts.Select(f => f.Keys.Count(k => k.EndsWith("].Action"))));
            // Record 0 was queued by TrackProgramView as a View.
            Assert.Equal("View", posts[0]["UsageData[0].Action"]);
            Assert.Empty(await backend.Store.GetRecords<UsageData>());
        }
    }
}
