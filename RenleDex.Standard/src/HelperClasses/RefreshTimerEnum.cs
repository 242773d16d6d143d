/*
 * All five members equal 15, so they are aliases of one value, and ToString of 15 may return any
 * one of the names.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum RefreshTimerEnum : int
    {
        _programsAutoRefreshTime = 15,
        _customCategoryAutoRefreshTime = 15,
        _dialoguesAutoRefreshTime = 15,
        _participantAutoRefreshTime = 15,
        _myextrainformationAutoRefreshTime = 15,
    }
}
