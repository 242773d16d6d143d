/*
 * Carries one flag saying whether a segment was completed.
 */
namespace RenleDex.Standard.Model
{
    public class SegmentCompletedResponseModel
    {
        public bool Completed { get; set; }
    }
}
