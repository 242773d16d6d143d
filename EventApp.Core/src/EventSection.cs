/*
 * Five app sections, each numbered explicitly from Home 0 to Teams 4.
 */
namespace EventApp.Core
{
    public enum EventSection
    {
        Home = 0,
        Artists = 1,
        Program = 2,
        Info = 3,
        Teams = 4,
    }
}
