using SQLite;

namespace EventApp.Models
{
    /// <summary>
    /// The signed-in participant, with the groups of the current event (comma separated).
    /// </summary>
    public class ParticipantInformation
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ParticipantGroups { get; set; }
    }
}
