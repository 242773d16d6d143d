using System.Collections.Generic;
using RenleDex.Standard.Interface;
using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A participant as the server sends it and as it is cached. IsFavorite and Note exist only on
    /// the device; the interest titles are cached apart as ParticipantInterest rows.
    /// </summary>
    public class Participant : FilterGroups
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [Ignore]
        public List<string> Interests { get; set; }
        [Ignore]
        public List<string> ParticipantGroups { get; set; }
        public string ParticipantstringGroups { get; set; }
        public bool IsFavorite { get; set; }
        public string Note { get; set; }
    }
}
