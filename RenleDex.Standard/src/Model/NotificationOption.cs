using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// An answer option of a dialogue. A given rank of 0 means the participant has not ranked it.
    /// </summary>
    public class NotificationOption
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Text { get; set; }
        public int SortOrder { get; set; }
        [ForeignKey(typeof(Notification))]
        public int NotificationId { get; set; }
        public bool IsSelected { get; set; }
        public int NotificationItemInitialRank { get; set; }
        public int NotificationItemGivenRank { get; set; }
        public int GivenScaleValue { get; set; }
    }
}
