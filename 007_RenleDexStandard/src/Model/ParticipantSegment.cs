namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The segment questions put to the participant.
    /// </summary>
    public class ParticipantSegment
    {
    }
}
