/*
 * Menu item kinds with explicit values 0 to 10; Dialogue (4 here, 6 there) and Notes (6 here, 9
 * there) differ from MenuItemClickType, so map between them by name.
 */
namespace RenleDex.Standard.Model
{
    public enum CustomMenuItemType : int
    {
        WatchLive = 0,
        ActivityFeed = 1,
        Program = 2,
        Information = 3,
        Dialogue = 4,
        Participants = 5,
        Notes = 6,
        ImageGallery = 7,
        Settings = 8,
        MyInformation = 9,
        ChangeEvent = 10
    }
}
