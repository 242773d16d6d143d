using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A segment question and the options the participant picks from.
    /// </summary>
    public class SegmentQuestion
    {
        public int Id { get; set; }
        public string Question { get; set; }
        public List<string> Options { get; set; }
    }
}
