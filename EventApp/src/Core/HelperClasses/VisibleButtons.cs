/*
 * Byte-backed choice of visible buttons: left, right, both, middle or none.
 */
namespace EventApp.Core.HelperClasses;

public enum VisibleButtons : byte
{
    LeftButton,
    RightButton,
    LeftRightBothButtons,
    MiddleButton,
    NoButton,
}
