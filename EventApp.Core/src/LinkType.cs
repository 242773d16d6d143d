/*
 * Link kinds with explicit values; LinkViewModel switches on them to choose analytics labels.
 */
namespace EventApp.Core
{
    public enum LinkType
    {
        Website = 0,
        Facebook = 1,
        Twitter = 2,
        Video = 3,
        Instagram = 4,
    }
}
