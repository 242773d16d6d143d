using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The leaderboard of an event, one per event, holding the participant's own rank and
    /// the top ranks.
    /// </summary>
    public class EventLeaderboard
    {
        [PrimaryKey]
        public int eventid { get; set; }
        [OneToOne]
        public MyGamificationRank MyRank { get; set; }
        [OneToMany]
        public List<TopParticipantRank> TopParticipants { get; set; }
    }
}
