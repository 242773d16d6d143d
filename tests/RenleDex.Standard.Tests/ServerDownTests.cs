/*
 * With the client pointed at a closed port, checks the fallback value that each ParticipantsAPI,
 * GamificationAPI and SegmentsAPI call returns when a request fails. Only the participant list is
 * read from the local database instead.
 */
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using Xunit;

namespace RenleDex.Standard.Tests
{
    public class ServerDownTests
    {
        [Fact]
        public async Task EachCall_GivesItsDocumentedDefault_AndCachedListsStayReadable()
        {
            await using var backend = await Backend.Start();
            var down = backend.Down();
            // This cached participant is what GetParticipants returns when the server is down.
            backend.Store.AddRecord(new Participant { Id = 9, EventId = 7, FirstName = "Cached" });
            var participants = ParticipantsAPI.GetInstance(down);
            var gamification = GamificationAPI.GetInstance(down);
            var segments = SegmentsAPI.GetInstance(down);

            // A failed update returns "Response required", whereas a failed rule submission
            // returns "Something went wrong".
            var update = await participants.UpdateParticipantInfo("bo", new Participant(), 7);
            Assert.Equal((false, "Response required"), (update.Success, update.ErrorMessage));
            // Your own info comes back as an empty Participant with Id 0, not null.
            Assert.Equal(0, (await participants.GetMyParticipantInfo("bo", 7)).Id);
            Assert.Equal("Cached", Assert.Single(await participants.GetParticipants("bo", 7)).FirstName);
            Assert.False((await participants.ClearMyParticipantData("bo")).Success);
            Assert.False((await participants.CheckIfParticipantExists("bo")).Success);
            Assert.Empty(await participants.GetInterests("bo", 7));
            Assert.False((await participants.SetParticipantInterests("bo", new InterestsSetRequestModel(), 7)).Success);

            Assert.Empty(await gamification.GetAllGamificationRulesForEvent("bo", 7));
            // The leaderboard comes back null, while the segment questions below come back as a
            // non-null object.
            Assert.Null(await gamification.GetEventLeaderboard("bo", 7));
            var submit = await gamification.SubmitGamificationRule("bo", new PostGamificationRule());
            Assert.Equal((false, "Something went wrong"), (submit.Success, submit.ErrorMessage));

            Assert.False(await segments.CheckSegmentsCompletedStatus("bo"));
            Assert.False(await segments.SendSegmentsResponse("bo", 7, new SegmentResponseObject()));
            Assert.NotNull(await segments.GetParticipantSegmentQuestions("bo"));
        }
    }
}
