using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A dialogue item; the key is the server's dialogue id.
    /// </summary>
    public class Notification
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsAnswered { get; set; }
    }
}
