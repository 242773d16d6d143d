using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The participant list answer: the participants changed since modifiedSince, the ids removed
    /// since then, and the server's own time of the request.
    /// </summary>
    public class RootParticipantsObject
    {
        public List<Participant> Participants { get; set; }
        public List<int> DeletedParticipants { get; set; }
        public DateTime RequestTime { get; set; }
    }
}
