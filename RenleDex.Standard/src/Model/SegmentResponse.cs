namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The option the participant picked for one segment question.
    /// </summary>
    public class SegmentResponse
    {
        public int QuestionId { get; set; }
        public string Option { get; set; }
    }
}
