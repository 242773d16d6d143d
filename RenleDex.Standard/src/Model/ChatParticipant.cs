using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A participant cached for chat; the key is the participant id.
    /// </summary>
    public class ChatParticipant
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
