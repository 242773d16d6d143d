/*
 * Tests GamificationAPI against the seeded backend. Rule lists are cached per event. The
 * leaderboard merges server totals with points queued locally. A submitted rule moves the ranking.
 * Several calls are repeated so that the second result shows a re-sync over an existing cache.
 */
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using Xunit;

namespace RenleDex.Standard.Tests
{
    public class GamificationApiTests
    {
        [Fact]
        public async Task Rules_AreStoredForTheEvent_AndReplacedOnEachSync()
        {
            await using var backend = await Backend.Start();
            var api = GamificationAPI.GetInstance(backend.Params);
            // Event 8's rules are cached first, so the test can show that syncing event 7 leaves
            // them in place.
            await api.GetAllGamificationRulesForEvent("di", 8);

            // Syncing twice checks that replacing the stored rules leaves two rules, not four.
            await api.GetAllGamificationRulesForEvent("anna+1/=", 7);
            var rules = await api.GetAllGamificationRulesForEvent("anna+1/=", 7);
            Assert.Equal(new[] { (7, 6, "0", 5), (7, 9, "1", 10) }, rules.Select(r => (r.EventId, r.RuleId, r.Frequency, r.Points)).OrderBy(r => r.RuleId));
            // Another event's cached rules stay.
            Assert.Equal(9, Assert.Single(await backend.Store.GetRecords<EventGamificationRule>(r => r.EventId == 8)).RuleId);
        }

        [Fact]
        public async Task Leaderboard_RanksTotalsAndTopList_KeepUnsyncedLocalPoints_AndFollowASubmit()
        {
            await using var backend = await Backend.Start();
            var api = GamificationAPI.GetInstance(backend.Params);
            // A local point that is not yet synced, which the leaderboard must list but which the
            // server does not know.
            backend.Store.AddRecord(new ParticipantGamificationPoint { eventid = 7, RuleId = 11, Points = 3, SynchedWithServer = false });

            await api.GetEventLeaderboard("bo", 7);
            var board = await api.GetEventLeaderboard("bo", 7);
            // Bo's server total of 5 is below Anna's 10, so Bo ranks 2. The local 3 points are not
            // counted in TotalPoints.
            Assert.Equal((2, 5), (board.MyRank.Rank, board.MyRank.TotalPoints));
            Assert.Equal(new[] { (1, 1, 10), (2, 2, 5) }, board.TopParticipants.Select(t => (t.Rank, t.ParticipantId, t.TotalPoints)));
            // The server point keeps its ItemId p1 and is marked synced. The local point keeps a
            // null ItemId and stays unsynced.
            Assert.Equal(new[] { (6, "p1", 5, true), (11, null, 3, false) },
                board.MyRank.ParticipantGamificationPoints.Select(p => (p.RuleId, p.ItemId, p.Points, p.SynchedWithServer)).OrderBy(p => p.RuleId));

            var post = new PostGamificationRule { RuleId = 6, EventId = 7, ItemId = "post1", MultiplierCount = 2 };
            // Rule 6 is worth 5 points, and MultiplierCount 2 makes this submission worth 10, so
            // Bo goes from 5 to 15.
            Assert.True((await api.SubmitGamificationRule("bo", post)).Success);
            Assert.Equal("post1", backend.Posted("/Gamification/SubmitRule")[0]["ItemId"]);
            // The welcome rule may be earned once, and Anna has it.
            Assert.False((await api.SubmitGamificationRule("anna+1/=", new PostGamificationRule { RuleId = 9, EventId = 7 })).Success);

            // Bo's 15 now beats Anna's 10, so the ranks swap. The three points are p1, the
            // unsynced local one and post1.
            board = await api.GetEventLeaderboard("bo", 7);
            Assert.Equal((1, 15, 3), (board.MyRank.Rank, board.MyRank.TotalPoints, board.MyRank.ParticipantGamificationPoints.Count));
            Assert.Equal(new[] { (1, 2, 15), (2, 1, 10) }, board.TopParticipants.Select(t => (t.Rank, t.ParticipantId, t.TotalPoints)));
        }
    }
}
