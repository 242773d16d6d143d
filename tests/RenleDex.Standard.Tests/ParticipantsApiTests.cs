/*
 * Tests ParticipantsAPI against the seeded backend. The tests cover caching your own info,
 * updating it, syncing the participant list in increments with modifiedSince, listing and setting
 * interests, and clearing your data. Each test leaves a local favourite flag or a local edit in
 * place where a sync must keep it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using Xunit;

namespace RenleDex.Standard.Tests
{
    public class ParticipantsApiTests
    {
        [Fact]
        public async Task MyInfo_IsCachedWithInterestsAndGroups_AndUpdateKeepsLocalFavorite()
        {
            await using var backend = await Backend.Start();
            var api = ParticipantsAPI.GetInstance(backend.Params);

            var me = await api.GetMyParticipantInfo("anna+1/=", 7);
            // Anna's server groups G1 and G2 come back joined into one comma-separated string.
            Assert.Equal(("Anna", "G1,G2"), (me.FirstName, me.ParticipantstringGroups));
            var stored = await backend.Store.GetRecordById<Participant>(1);
            Assert.Equal(7, stored.EventId);
            // IsFavorite is set only in the local database, to check that the next fetch from the
            // server keeps it.
            stored.IsFavorite = true;
            backend.Store.UpdateRecord(stored);

            me.FirstName = "Annie";
            // Replacing the interests with Music must also replace participant 1's cached
            // ParticipantInterest rows, which is checked below.
            me.Interests = new List<string> { "Music" };
            var response = await api.UpdateParticipantInfo("anna+1/=", me, 7);
            Assert.True(response.Success);

            me = await api.GetMyParticipantInfo("anna+1/=", 7);
            Assert.Equal(("Annie", true), (me.FirstName, me.IsFavorite));
            var interests = await backend.Store.GetRecords<ParticipantInterest>(x => x.ParticipantId == 1);
            Assert.Equal(new[] { "Music" }, interests.Select(x => x.Title));
        }

        [Fact]
        public async Task ParticipantList_SendsModifiedSince_AppliesChangesAndDeletions()
        {
            await using var backend = await Backend.Start();
            var api = ParticipantsAPI.GetInstance(backend.Params);

            // No interests are cached, so titles find no InterestId; the sync still completes.
            var first = await api.GetParticipants("bo", 7);
            // Participant 4, with a blank first name, and participant 5, from event 8, are absent.
            // The list is sorted by first name and then last name, so Ahl comes before Berg.
            Assert.Equal(new[] { "Anna Ahl", "Anna Berg", "Bo Ek" }, first.Select(p => $"{p.FirstName} {p.LastName}"));
            // The first sync has no saved time, so the form carries no modifiedSince field.
            Assert.DoesNotContain("modifiedSince", backend.Posted("/Participant/Index")[0].Keys);
            // The time of the last participant sync is kept under the event id 7 and compared in
            // the "u" format.
            var saved = (await backend.Store.GetRecordById<RequestedTimeUtility>(7)).ParticipantDateTime.ToString("u");

            // Bo is not changed on the server, so the local edit survives a sync that asks only for changes.
            var bo = await backend.Store.GetRecordById<Participant>(2);
            bo.LastName = "Local";
            backend.Store.UpdateRecord(bo);
            // Anna's data is cleared and participant 3 is renamed Cy on the server, so the next
            // sync must delete one participant and change another.
            await api.ClearMyParticipantData("anna+1/=");
            await api.UpdateParticipantInfo("cy", new Participant { Id = 3, FirstName = "Cy", LastName = "Ahl" }, 7);

            var second = await api.GetParticipants("bo", 7);
            // Anna Berg is gone, Anna Ahl is now Cy Ahl, and Bo's last name comes from the local
            // edit.
            Assert.Equal(new[] { "Bo Local", "Cy Ahl" }, second.Select(p => $"{p.FirstName} {p.LastName}"));
            // The second request sends the time saved by the first sync.
            Assert.Equal(saved, backend.Posted("/Participant/Index")[1]["modifiedSince"]);
        }

        [Fact]
        public async Task Interests_AreListedAndStored_AndSetAcceptsOnlyListedTitles()
        {
            await using var backend = await Backend.Start();
            var api = ParticipantsAPI.GetInstance(backend.Params);

            await api.GetInterests("anna+1/=", 7);
            // A second fetch still gives two interests with distinct Ids, so the stored list is
            // replaced, not added to.
            var interests = await api.GetInterests("anna+1/=", 7);
            // Only event 7's interests are listed. Golf belongs to event 8.
            Assert.Equal(new[] { "Design", "Music" }, interests.Select(x => x.Name));
            Assert.Equal(2, interests.Select(x => x.Id).Distinct().Count());

            var set = await api.SetParticipantInterests("anna+1/=", new InterestsSetRequestModel { Interests = new List<string> { "Music" } }, 7);
            Assert.True(set.Success);
            Assert.Equal(new[] { "Music" }, (await api.GetMyParticipantInfo("anna+1/=", 7)).Interests);
            // Golf is not listed for event 7, so the request fails.
            var unknown = await api.SetParticipantInterests("anna+1/=", new InterestsSetRequestModel { Interests = new List<string> { "Golf" } }, 7);
            Assert.False(unknown.Success);
        }

        [Fact]
        public async Task ClearMyData_ThenParticipantNoLongerExists()
        {
            await using var backend = await Backend.Start();
            var api = ParticipantsAPI.GetInstance(backend.Params);

            // Bo exists at first. After ClearMyParticipantData the same check fails.
            Assert.True((await api.CheckIfParticipantExists("bo")).Success);
            Assert.True((await api.ClearMyParticipantData("bo")).Success);
            Assert.False((await api.CheckIfParticipantExists("bo")).Success);
        }
    }
}
