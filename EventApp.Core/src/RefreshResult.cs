/*
 * Three refresh outcomes: updated with changes, updated without changes, or failed.
 */
namespace EventApp.Core
{
    public enum RefreshResult
    {
        UpdatedWithChanges = 0,
        UpdatedNoChanges = 1,
        UpdateFailed = 2,
    }
}
