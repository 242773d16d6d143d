/*
 * Four states of what a list holds: nothing, top-level items only, folders only, or both.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum ItemsStatus : byte
    {
        NothingExist = 0,
        OnlyTopLevelItemsExist = 1,
        OnlyFoldersExist = 2,
        FolderAndItemsExist = 3
    }
}
