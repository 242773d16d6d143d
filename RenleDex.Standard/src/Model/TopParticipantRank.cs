using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One participant's place on the top list of an event's leaderboard.
    /// </summary>
    public class TopParticipantRank
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(EventLeaderboard))]
        public int eventid { get; set; }
        public int Rank { get; set; }
        public int ParticipantId { get; set; }
        public int TotalPoints { get; set; }
    }
}
