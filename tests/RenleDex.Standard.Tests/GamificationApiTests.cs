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

            await api.GetAllGamificationRulesForEvent("anna+1/=", 7);
            var rules = await api.GetAllGamificationRulesForEvent("anna+1/=", 7);
            Assert.Equal(2, rules.Count);
            Assert.All(rules, r => Assert.Equal(7, r.EventId));
        }

        [Fact]
        public async Task Leaderboard_KeepsUnsyncedLocalPoints_AndSubmittedRulesCount()
        {
            await using var backend = await Backend.Start();
            var api = GamificationAPI.GetInstance(backend.Params);
            backend.Store.AddRecord(new ParticipantGamificationPoint { eventid = 7, SynchedWithServer = false });

            await api.GetEventLeaderboard("anna+1/=", 7);
            var board = await api.GetEventLeaderboard("anna+1/=", 7);
            Assert.Equal(new[] { false, true }, board.MyRank.ParticipantGamificationPoints.Select(p => p.SynchedWithServer).OrderBy(x => x));

            var post = new PostGamificationRule { RuleId = 6, EventId = 7, ItemId = "post1", MultiplierCount = 2 };
            Assert.True((await api.SubmitGamificationRule("anna+1/=", post)).Success);
            Assert.Equal("post1", backend.Posted("/Gamification/SubmitRule")[0]["ItemId"]);
            // The welcome rule may be earned once, and Anna has it.
            Assert.False((await api.SubmitGamificationRule("anna+1/=", new PostGamificationRule { RuleId = 9, EventId = 7 })).Success);

            board = await api.GetEventLeaderboard("anna+1/=", 7);
            Assert.Equal(3, board.MyRank.ParticipantGamificationPoints.Count);
        }
    }
}
