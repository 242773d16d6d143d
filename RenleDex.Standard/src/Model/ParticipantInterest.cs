using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One interest title of a participant. Rows are added with no id, so the key is given by the
    /// store.
    /// </summary>
    public class ParticipantInterest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public int EventId { get; set; }
        public int InterestId { get; set; }
        public string Title { get; set; }
    }
}
