/*
 * Only Null is given an explicit value; the rest count up by one from Ticket (1) to CheckIn (14),
 * so inserting a member renumbers every member after it.
 */
namespace RenleDex.Standard.Model
{
    public enum MenuItemClickType : int
    {
        Null = 0,
        Ticket,
        Program,
        Information,
        PinnedInformation,
        Participant,
        Dialogue,
        Social,
        Settings,
        Notes,
        ImageGallery,
        ActivityFeed,
        MyInformation,
        WebApp,
        CheckIn
    }
}
