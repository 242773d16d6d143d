/*
 * Byte-backed two-value switch, where Enable is the default value 0.
 */
namespace EventApp.Core.HelperClasses;

public enum State : byte
{
    Enable,
    Disable
}
