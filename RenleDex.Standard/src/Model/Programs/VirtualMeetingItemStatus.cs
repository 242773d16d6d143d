/*
 * Lists a virtual meeting item's states; None is 0, the default value.
 */
namespace RenleDex.Standard.Model.Programs
{
    public enum VirtualMeetingItemStatus
    {
        None,
        NotStartedYet,
        Started,
        Ended,
        Deleted,
    }
}
