/*
 * Program section data: a flag for showing the block program and an array of timed items with
 * location and artist.
 */
using System;
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class EventProgramItem
    {
        /// <summary>
        /// Json.NET skips Tag in both directions, so it is never read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public int Tag { get; set; }

        public int Id { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public EventProgramLocation Location { get; set; }
        public EventArtist Artist { get; set; }
    }

    public class SectionProgram
    {
        public bool IsBlockProgramVisible { get; set; }

        public EventProgramItem[] Items { get; set; }
    }
}
