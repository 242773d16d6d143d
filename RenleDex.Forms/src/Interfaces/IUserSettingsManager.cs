/*
 * Declares GetEventId, which returns the current event id as an int.
 */
namespace RenleDex.Forms.Interfaces
{
    public interface IUserSettingsManager
    {
        int GetEventId();
    }
}
