using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels.Dialogues;

namespace EventApp.Core.Gamification
{
    /// <summary>
    /// Points of the participant: the event's rules and points are kept in the local store, new
    /// points are stored and sent to the server. It is the app's IGamification; the app's own
    /// screens ask it synchronously.
    /// </summary>
    public class GamificationClass : IGamification
    {
        public static GamificationClass Instance { get; } = new GamificationClass();

        /// <summary>
        /// Whether the welcome points of the joined event are still to be given.
        /// </summary>
        public static bool ShowWelcomePoints;

        private int pointsGivenInEvent;

        /// <summary>
        /// Whether the last points saved gave the participant points in the event (so the reward is
        /// shown once); asking clears it.
        /// </summary>
        public bool IsAThresHoldAchieved(int eventId)
        {
            bool achieved = pointsGivenInEvent == eventId && eventId != 0;
            pointsGivenInEvent = 0;
            return achieved;
        }

        private static IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(Util.DBManagerParams);

        public bool GetIfGamificationEnabled(int eventId)
        {
            return EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result?.EnableGamification == true;
        }

        Task<bool> IGamification.GetIfGamificationEnabled(int eventId) => Task.FromResult(GetIfGamificationEnabled(eventId));

        Task<bool> IGamification.IsAThresHoldAchieved(int eventId) => Task.FromResult(IsAThresHoldAchieved(eventId));

        /// <summary>
        /// Fetches the event's rules and the participant's points when the event's gamification
        /// changed since they were fetched, or none are stored.
        /// </summary>
        public async Task HandleGamificationChanged(DateTime gamificationLastModifiedDate, string authToken, int eventId)
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string key = AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(eventId), "GamificationLastModifiedDate");
            string modified = gamificationLastModifiedDate.ToString("o");
            if (await AndroidSecureStorage.GetInstance().GetString(key) == modified && SQLClient.getInstance().GetEventGamificationRules(eventId).Any())
            {
                return;
            }
            var api = GamificationAPI.GetInstance(Util.DBManagerParams);
            await api.GetAllGamificationRulesForEvent(authToken, eventId);
            await api.GetEventLeaderboard(authToken, eventId);
            await AndroidSecureStorage.GetInstance().SetString(key, modified);
        }

        /// <summary>
        /// Points of a rule that no item earns (such as the welcome points), sent with the given
        /// session token.
        /// </summary>
        public Task SavePointsToDB(int ruleId, int eventId, string authToken, bool isWelcomePoints)
        {
            return SavePoints(ruleId, eventId, string.Empty, true, 1, authToken);
        }

        public async Task SavePointsToDB(int ruleId, int eventId, string itemId, bool syncWithServer = true, int multiplierCount = 1)
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            await SavePoints(ruleId, eventId, itemId, syncWithServer, multiplierCount, authToken);
        }

        /// <summary>
        /// A rule of the event gives its points times the multiplier; a rule of frequency "1" only
        /// once. The points stay unsynced until the server took them.
        /// </summary>
        private async Task SavePoints(int ruleId, int eventId, string itemId, bool syncWithServer, int multiplierCount, string authToken)
        {
            var rule = SQLClient.getInstance().GetEventGamificationRules(eventId).FirstOrDefault(x => x.RuleId == ruleId);
            if (rule == null || (rule.Frequency?.Trim() == "1" && SQLClient.getInstance().GetParticipantEventPoint(ruleId, eventId) != null))
            {
                return;
            }
            var point = new ParticipantGamificationPoint { eventid = eventId, RuleId = ruleId, ItemId = itemId, Points = rule.Points * Math.Max(1, multiplierCount) };
            Store.AddRecord(point);
            pointsGivenInEvent = eventId;
            if (syncWithServer)
            {
                var response = await GamificationAPI.GetInstance(Util.DBManagerParams).SubmitGamificationRule(authToken,
                    new PostGamificationRule { RuleId = ruleId, EventId = eventId, ItemId = itemId, MultiplierCount = multiplierCount });
                if (response?.Success == true)
                {
                    point.SynchedWithServer = true;
                    Store.UpdateRecord(point);
                }
            }
        }
   

        /// <summary>
        /// The survey's points: the answer-survey rule, once per collected response.
        /// </summary>
        public void UpdateSurveyPoints(int eventId, int notificationId, List<Item> subItemsResponseList)
        {
            _ = SavePointsToDB((int)GamificationRule.AnswerSurvey, eventId, Convert.ToString(notificationId), true, Math.Max(1, subItemsResponseList?.Count ?? 0));
        }
    }
}
