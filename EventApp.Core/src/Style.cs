/*
 * Two appearance styles, Dark 0 and Light 1, numbered explicitly.
 */
namespace EventApp.Core
{
    public enum Style
    {
        Dark = 0,
        Light = 1,
    }
}
