/*
 * Contract for gamification points: saving points for a rule, event and item, and querying
 * per-event enablement and thresholds; syncing defaults to true and the multiplier to 1.
 */
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
    public interface IGamification
    {
        Task SavePointsToDB(int ruleId, int eventId, string itemId, bool syncWithServer = true, int multiplierCount = 1);
        Task<bool> GetIfGamificationEnabled(int eventId);
        Task<bool> IsAThresHoldAchieved(int EventId);
    }
}
