/*
 * Stores one programme item of an event as a SQLite row keyed by Id, with optional start and end
 * times and a media link. It also inherits whatever members FilterGroups declares.
 */
using System;
using RenleDex.Standard.Interface;
using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A programme item of an event.
    /// </summary>
    public class ProgramItems : FilterGroups
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A null StartDate or EndDate means no time is stored for that end.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool HideEndTimeDuration { get; set; }
        public string MainMediaUrl { get; set; }
        public string ParticipantstringGroups { get; set; }
    }
}
