using SQLite;

namespace EventApp.Models
{
    /// <summary>
    /// The user state kept for an event: the server's time of the last state change the device
    /// has, sent back as modifiedSince. Empty means "send the whole state".
    /// </summary>
    public class UserStateStore
    {
        [PrimaryKey]
        public int EventId { get; set; }
        public string LastModified { get; set; }
    }
}
