using System;
using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The server times of the last requests of an event, sent back as modifiedSince so only
    /// changes are fetched.
    /// </summary>
    public class RequestedTimeUtility
    {
        [PrimaryKey]
        public int eventid { get; set; }
        public DateTime NotificationDatetime { get; set; }
        public DateTime ParticipantDateTime { get; set; }
        public DateTime LastNotificationRequestTime { get; set; }

        /// <summary>
        /// A new row whose times are all the reset time, 1 Jan 2000, so everything is requested.
        /// </summary>
        public static RequestedTimeUtility Instanstiate()
        {
            DateTime reset = new DateTime(2000, 1, 1);
            return new RequestedTimeUtility
            {
                NotificationDatetime = reset,
                ParticipantDateTime = reset,
                LastNotificationRequestTime = reset
            };
        }
    }
}
