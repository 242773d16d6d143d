using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The segment questions put to the participant.
    /// </summary>
    public class ParticipantSegment
    {
        public List<SegmentQuestion> Questions { get; set; }
    }
}
