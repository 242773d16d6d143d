/*
 * Data model for one notification: id, full and short message text, and time.
 */
using System;
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class EventNotification
    {
        public int Id { get; set; }

        public string Message { get; set; }

        public DateTime DateTime { get; set; }

        public string ShortMessage { get; set; }
    }
}
