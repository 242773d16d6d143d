using RenleDex.Standard.Interface;
using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// An information item of an event; ContentType "ExternalUrl" items open ContentUrl.
    /// </summary>
    public class CustomCategoryItem : FilterGroups
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public string ParticipantstringGroups { get; set; }
    }
}
