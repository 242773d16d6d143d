using System.Linq;
using System.Threading.Tasks;
using EventApp.Models;
using RenleDex.Standard.Model;
using Xunit;

namespace EventApp.Tests
{
    /// <summary>The rules and branches the join rests on.</summary>
    [Collection("device")]
    public class RuleTests
    {
        readonly Backend _backend;

        public RuleTests(Backend backend)
        {
            _backend = backend;
        }

        /// <summary>An event without interests goes to the start page; the app's Utility row of the event is saved when it has none.</summary>
        [Fact]
        public async Task Join_WithoutInterests_OpensTheStartPage_AndSavesTheEventsUtilityRow()
        {
            using (var device = new Device("anna-7", Device.Event(8, "eight")))
            {
                device.Start(8);
                Assert.StartsWith("[SplashActivity]", device.Host.Do("tap joinButton"));
                Assert.Equal(8, (await device.Store.GetRecords<Utility>()).Single().eventId);
            }
        }

        /// <summary>The welcome rule (9, frequency "1") gives its points on the first join of the event only:
        /// Bo gets them and the server takes them, Anna, who has them on the server, gets none.</summary>
        [Fact]
        public async Task Join_GivesTheWelcomePointsOnce()
        {
            var gamified = Device.Event(8, "eight");
            gamified.EnableGamification = true;
            gamified.GamificationLastModifiedDate = new System.DateTime(2025, 1, 1);
            int submitted = _backend.Count("/Gamification/SubmitRule");
            using (var device = new Device("bo-8", gamified))
            {
                device.Start(8);
                device.Host.Do("tap joinButton");
                var point = (await device.Store.GetRecords<ParticipantGamificationPoint>(p => p.RuleId == 9)).Single();
                Assert.Equal((8, 10, true), (point.eventid, point.Points, point.SynchedWithServer));
                Assert.Equal(submitted + 1, _backend.Count("/Gamification/SubmitRule"));
            }

            using (var device = new Device("anna-7", gamified))
            {
                device.Start(8);
                device.Host.Do("tap joinButton");
                Assert.Single(await device.Store.GetRecords<ParticipantGamificationPoint>(p => p.RuleId == 9));
                Assert.Equal(submitted + 1, _backend.Count("/Gamification/SubmitRule"));
            }
        }
    }
}
