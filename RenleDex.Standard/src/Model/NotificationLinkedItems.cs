using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A programme item or information item that a dialogue links to.
    /// </summary>
    public class NotificationLinkedItems
    {
        [PrimaryKey]
        public int Id { get; set; }
        [ForeignKey(typeof(Notification))]
        public int NotificationId { get; set; }
        public int EntityId { get; set; }
        public EntityType Type { get; set; }
    }
}
