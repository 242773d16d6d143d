using System;
using SQLite;

namespace EventApp.Models
{
    /// <summary>
    /// The app's own row per joined event, with the time its dialogue items were last fetched.
    /// </summary>
    public class Utility
    {
        [PrimaryKey]
        public int eventId { get; set; }
        public DateTime NotificationDatetime { get; set; }
    }
}
