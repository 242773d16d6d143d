/*
 * Byte-backed two-value visibility flag, where Visible is the default value 0.
 */
namespace EventApp.Core.HelperClasses;

public enum VisibilityState : byte
{
    Visible,
    Invisible
}
