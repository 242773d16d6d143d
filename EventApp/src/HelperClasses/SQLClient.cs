using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// The app's own tables and its reads of the RenleDex stores, in the database that
    /// Util.DBManagerParams names.
    /// </summary>
    public class SQLClient
    {
        private static readonly SQLClient instance = new SQLClient();

        public static SQLClient getInstance()
        {
            return instance;
        }

        private IRenleDexDBRepo Store => RenleDexSQLClient.GetInstance(Util.DBManagerParams);

        public IEnumerable<Utility> GetUtility(int eventId)
        {
            return Store.GetRecords<Utility>(x => x.eventId == eventId).Result;
        }

        public void SaveUtility(Utility utility)
        {
            Store.InsertOrReplaceRecordWithChildren(utility);
        }

        public IEnumerable<EventGamificationRule> GetEventGamificationRules(int eventId)
        {
            return Store.GetRecords<EventGamificationRule>(x => x.EventId == eventId).Result;
        }

        /// <summary>
        /// Points the participant holds for the rule in the event, or null.
        /// </summary>
        public ParticipantGamificationPoint GetParticipantEventPoint(int ruleId, int eventId)
        {
            return Store.GetRecords<ParticipantGamificationPoint>(x => x.RuleId == ruleId && x.eventid == eventId).Result.FirstOrDefault();
        }

        /// <summary>
        /// The signed-in participant's own details, or null before they are stored.
        /// </summary>
        public ParticipantInformation GetParticipantInformation()
        {
            return Store.GetRecords<ParticipantInformation>().Result.FirstOrDefault();
        }

        public void SaveOrUpdateParticipantInfo(ParticipantInformation participantInformation)
        {
            Store.InsertOrReplaceRecordWithChildren(participantInformation);
        }

        /// <summary>
        /// The user state kept for the event, or null before the first one is stored.
        /// </summary>
        public UserStateStore getUserStateStore(int eventId)
        {
            return Store.GetRecordById<UserStateStore>(eventId).Result;
        }

        public void SetUserStateStore(UserStateStore userStateStore)
        {
            Store.InsertOrReplaceRecordWithChildren(userStateStore);
        }
    }
}
