/*
 * Byte-backed choice of trailing content: show more, show less, or none.
 */
namespace EventApp.Core.HelperClasses;

public enum TrailingContent : byte
{
    ShowMore,
    ShowLess,
    None
}
