using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A scoring rule of an event. The server does not send the event, so EventId is stamped when
    /// the rules are stored.
    /// </summary>
    public class EventGamificationRule
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
    }
}
