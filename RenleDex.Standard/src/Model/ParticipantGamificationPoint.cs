using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Points of the participant in an event, earned under a rule by an item. Points recorded on
    /// the device stay unsynced until the server has them.
    /// </summary>
    public class ParticipantGamificationPoint
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(MyGamificationRank))]
        public int eventid { get; set; }
        public int RuleId { get; set; }
        public string ItemId { get; set; }
        public int Points { get; set; }
        public bool SynchedWithServer { get; set; }
    }
}
