/*
 * Byte-backed progress states, from not started through in progress to completed or failed.
 */
namespace EventApp.Core.HelperClasses;

public enum ProgressStatus : byte
{
    NotStartedYet,
    InProgress,
    Completed,
    Failed
}
