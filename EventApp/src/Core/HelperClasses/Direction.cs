/*
 * Byte-backed enum of three horizontal positions: left, middle and right.
 */
namespace EventApp.Core.HelperClasses;

public enum Direction : byte
{
    Left,
    Middle,
    Right
}
