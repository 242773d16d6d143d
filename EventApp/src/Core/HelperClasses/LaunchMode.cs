/*
 * Byte-backed ways a launch can occur: normal, push, reminder or deeplink.
 */
namespace EventApp.Core.HelperClasses;

public enum LaunchMode : byte
{
    Normal,
    Push,
    Reminder,
    Deeplink,
}
