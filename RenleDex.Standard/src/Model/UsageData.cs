using System;
using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One queued usage event. The key is given by the store, so each sync batch is deleted by id.
    /// </summary>
    public class UsageData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Action { get; set; }
        public int AppId { get; set; }
        public string ItemId { get; set; }
        public string Auth { get; set; }
        public string Type { get; set; }
        public DateTime DateTimeUtc { get; set; }
    }
}
