using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The participant's answers to the segment questions, posted as form fields.
    /// </summary>
    public class SegmentResponseObject
    {
        public List<SegmentResponse> Responses { get; set; }
    }
}
