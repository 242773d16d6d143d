using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The participant's rank in an event with the points behind it. It shares the event id with
    /// its leaderboard.
    /// </summary>
    public class MyGamificationRank
    {
        [PrimaryKey, ForeignKey(typeof(EventLeaderboard))]
        public int eventid { get; set; }
        public int Rank { get; set; }
        public int TotalPoints { get; set; }
        [OneToMany]
        public List<ParticipantGamificationPoint> ParticipantGamificationPoints { get; set; }
    }
}
