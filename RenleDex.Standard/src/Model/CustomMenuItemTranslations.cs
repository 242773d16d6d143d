using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The event's own name for a menu item (Key: a CustomMenuItemType name).
    /// </summary>
    public class CustomMenuItemTranslations
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
