namespace EventApp.Models
{
    /// <summary>
    /// A participant of the event, as the local store keeps it.
    /// </summary>
    public class Participants
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string IconUrl { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
    }

    /// <summary>
    /// The signed-in participant.
    /// </summary>
    public class ParticipantInfo
    {
        public int participantId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string IconUrl { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
    }
}
