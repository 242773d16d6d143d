using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A scoring rule of an event: the rule (a GamificationRule value), how often it may be earned
    /// ("1": once) and the points it gives. The server does not send the event, so EventId is
    /// stamped when the rules are stored.
    /// </summary>
    public class EventGamificationRule
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public int RuleId { get; set; }
        public string Frequency { get; set; }
        public int Points { get; set; }
    }
}
