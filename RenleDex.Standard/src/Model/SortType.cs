/*
 * Sort choices; Default is 0, which is also the enum's default value.
 */
namespace RenleDex.Standard.Model
{
    public enum SortType : int
    {
        Default = 0,
        PublishedDate = 1

    }
}
