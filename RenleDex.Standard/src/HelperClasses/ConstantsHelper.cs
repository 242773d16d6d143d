/*
 * Store names for the repository's storeName arguments. RenleDexSQLClient ignores these names and
 * uses the table of each record type instead.
 */
namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// Names of the local stores. On SQLite each store is the table of its record type.
    /// </summary>
    public static class ConstantsHelper
    {
        /// <summary>
        /// The values are used as given, so changing one changes the store name only where a store
        /// honours it.
        /// </summary>
        public const string ParticipantStoreName = "Participant";
        public const string ParticipantInterestStoreName = "ParticipantInterest";
        public const string ChatParticipantStoreName = "ChatParticipant";
        public const string InterestStoreName = "Interest";
        public const string RequestedTimeUtilityStoreName = "RequestedTimeUtility";
        public const string EventGamificationRuleStoreName = "EventGamificationRule";
        public const string EventLeaderboardStoreName = "EventLeaderboard";
        public const string MyGamificationRankStoreName = "MyGamificationRank";
        public const string ParticipantGamificationPointStoreName = "ParticipantGamificationPoint";
        public const string NotificationsStoreName = "Notification";
        public const string UsageDataStoreName = "UsageData";
    }
}
