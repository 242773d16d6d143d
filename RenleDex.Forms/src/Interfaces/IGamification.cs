namespace RenleDex.Forms.Interfaces
{
    /// <summary>
    /// Points for the participant's actions in an event, answered synchronously.
    /// </summary>
    public interface IGamification
    {
        bool GetIfGamificationEnabled(int eventId);
        void SavePointsToDB(int ruleId, int eventId, string itemId, bool sync, int multiplier);
        bool IsAThresHoldAchieved(int eventId);
    }
}
