/*
 * Fetches gamification rules and the event leaderboard from the server, caches them in the local
 * database per event, and then answers from that cache, so callers still get stored data when the
 * request fails. Each public fetch follows the same order: the request, then a private sync method
 * that replaces the event's cached rows, then a filtered read of the store. The leaderboard sync
 * merges points held only locally (SynchedWithServer false) into the server's MyRank before
 * storing it, so unsent points stay visible. Rule submission posts straight to the server and
 * leaves the cache alone.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;


namespace RenleDex.Standard.Api
{
    public class GamificationAPI : BaseAPIClient
    {
        private static GamificationAPI Instance = null; 

        /// <summary>
        /// Every call constructs a new client and replaces the static field, so two calls never
        /// return the same object.
        /// </summary>
        public static GamificationAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new GamificationAPI(dBManagerParams);
            return Instance;
        }

        /// <summary>
        /// Fills the inherited BaseAPIClient fields from the parameters and opens the database
        /// client through DatabaseFactory.
        /// </summary>
        private GamificationAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        public async Task<List<EventGamificationRule>> GetAllGamificationRulesForEvent(string authToken, int eventId)
        {
            List<EventGamificationRule> allGamificationRules = new List<EventGamificationRule>();
            try
            {
                // The token is URL-escaped because it travels in the query string of a GET; a
                // failure here skips the sync and leaves the previous cache in place.
                allGamificationRules = await MakeRequest<List<EventGamificationRule>>($"{BaseUrl}/Gamification/GetAllGamificationRulesForEvent?auth={Uri.EscapeDataString(authToken)}", "GET", null);
                await SyncGamificationRulesToDB(allGamificationRules, eventId);
            }
            catch(Exception ex)
            {
                Console.WriteLine($"An Exception occured in GetAllGamificationRulesForEvent {ex.Message}");
            }
            try
            {
                // The store is read even after a failed request, so callers get the last cached
                // rules for the event; only a failed read yields null.
                return await DBClient.GetRecords<EventGamificationRule>(x => x.EventId == eventId, ConstantsHelper.EventGamificationRuleStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in GetAllGamificationRulesForEvent {ex.Message}");
                return null;
            }
        }

        private async Task SyncGamificationRulesToDB(List<EventGamificationRule> eventGamificationRules, int eventId)
        {
            try
            {
                // Stamps every downloaded rule with the event id, because the store filters in
                // this class select by EventId; ToList forces the side-effecting Select to run. A
                // null list throws here and is logged, leaving the cache unchanged.
                eventGamificationRules = eventGamificationRules.Select(x => { x.EventId = eventId; return x; }).ToList();
                List<EventGamificationRule> allGamificationRules = await DBClient.GetRecords<EventGamificationRule>(x => x.EventId == eventId, ConstantsHelper.EventGamificationRuleStoreName);
                if (allGamificationRules != null && allGamificationRules.Count > 0)
                {
                    // Only this event's rows are replaced; rules cached for other events stay.
                    DBClient.DeleteRecordsWithChildren<EventGamificationRule>(allGamificationRules, ConstantsHelper.EventGamificationRuleStoreName);
                }
                DBClient.InsertOrReplaceAllRecordsWithChildren<EventGamificationRule>(eventGamificationRules, ConstantsHelper.EventGamificationRuleStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in SyncGamificationRulesToDB {ex.Message}");
            }
        }

        public async Task<EventLeaderboard> GetEventLeaderboard(string authToken, int eventId)
        {
            EventLeaderboard eventLeaderboard = new EventLeaderboard();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("auth", authToken);
                eventLeaderboard = await MakeRequest<EventLeaderboard>($"{ BaseUrl}/Gamification/GetTopParticipantRanksinEvent?auth={Uri.EscapeDataString(authToken)}", "GET", null);
                // Both the board and MyRank are tagged with the event id here, because the stored
                // lookups and the MyGamificationRank delete in SyncEventLeaderBoardToDB key on
                // these values.
                eventLeaderboard.eventid = eventId;
                eventLeaderboard.MyRank.eventid = eventId;
                if(eventLeaderboard.MyRank.ParticipantGamificationPoints != null && eventLeaderboard.MyRank.ParticipantGamificationPoints.Count > 0)
                {
                    // Server points are marked synched so the merge in SyncEventLeaderBoardToDB
                    // can tell them apart from points recorded only on the device.
                    eventLeaderboard.MyRank.ParticipantGamificationPoints = eventLeaderboard.MyRank.ParticipantGamificationPoints.Select(x => { x.SynchedWithServer = true; return x; }).ToList();
                }
                await SyncEventLeaderBoardToDB(eventLeaderboard, eventId);
            }
            catch(Exception ex)
            {
                Console.WriteLine($"An Exception occured in SyncGamificationRulesToDB {ex.Message}");
            }
            try
            {
                // FirstOrDefault gives null when no board is cached for the event, whether or not
                // the request above succeeded.
                return (await DBClient.GetRecords<EventLeaderboard>(x => x.eventid == eventId, ConstantsHelper.EventLeaderboardStoreName)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in SyncGamificationRulesToDB {ex.Message}");
                return null;
            }
        }

        private async Task SyncEventLeaderBoardToDB(EventLeaderboard eventLeaderboard,int eventId)
        {
            // The stored board and local points are read before anything is deleted, and unsynched
            // points are appended to the new MyRank so they survive the replacement. Example: the
            // server returns 3 points and the store holds 2, one unsynched; the stored board gets
            // 4.
            EventLeaderboard storedEventBoard = await GetEventLeaderBoardFromDB(eventId);
            List<ParticipantGamificationPoint> unsyncedpoints = await GetParticipantEventPoints(eventId);
            List<ParticipantGamificationPoint> combinedPoints = new List<ParticipantGamificationPoint>();
            if (unsyncedpoints != null && unsyncedpoints.Count > 0)
            {
                var list = unsyncedpoints.Where(x => !x.SynchedWithServer).ToList();
                if(list != null && list.Count > 0)
                {
                    eventLeaderboard.MyRank.ParticipantGamificationPoints = eventLeaderboard.MyRank.ParticipantGamificationPoints ?? new List<ParticipantGamificationPoint>();
                    eventLeaderboard.MyRank.ParticipantGamificationPoints.AddRange(list);
                }
            }
            if (storedEventBoard != null)
            {
                try
                {
                    // A delete failure is only logged and the new board is still added; the add
                    // below has no try, so its exception reaches GetEventLeaderboard's catch.
                    DBClient.DeleteRecordById<MyGamificationRank>(storedEventBoard.MyRank.eventid, ConstantsHelper.MyGamificationRankStoreName);
                    DBClient.DeleteRecordById<EventLeaderboard>(storedEventBoard.eventid, ConstantsHelper.EventLeaderboardStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"An Exception occured in SyncEventLeaderBoardToDB {ex.Message}");
                }
            }
            DBClient.AddRecord<EventLeaderboard>(eventLeaderboard, ConstantsHelper.EventLeaderboardStoreName);
        }

        public async Task<EventLeaderboard> GetEventLeaderBoardFromDB(int eventId)
        {
            try
            {
                // Returns null for an empty store, a missing event or any exception; the full read
                // only checks presence, and the board returned comes from a second, filtered read.
                List<EventLeaderboard> storedLeaderBoards = await DBClient.GetRecords<EventLeaderboard>(ConstantsHelper.EventLeaderboardStoreName);
                if (storedLeaderBoards == null || storedLeaderBoards.Count <= 0)
                {
                    return null;
                }
                if (storedLeaderBoards.ToList().Find(x => x.eventid == eventId) != null)
                {
                    return (await DBClient.GetRecords<EventLeaderboard>(x => x.eventid == eventId, ConstantsHelper.EventLeaderboardStoreName)).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetEventLeaderBoardException: {ex.Message}");
            }
            return null;
        }

        public async Task<List<ParticipantGamificationPoint>> GetParticipantEventPoints(int eventId)
        {
            List<ParticipantGamificationPoint> dbstoredPoints = new List<ParticipantGamificationPoint>();
            // Returns null instead of an empty list when the event has no stored points, and has
            // no try, so store errors reach the caller.
            dbstoredPoints = await DBClient.GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId, ConstantsHelper.ParticipantGamificationPointStoreName);
            if (dbstoredPoints != null && dbstoredPoints.Count > 0)
            {
               return dbstoredPoints;
            }
            else
            {
                return null;
            }
        }

        public async Task<ResponseModel> SubmitGamificationRule(string authToken, PostGamificationRule postGamificationRule)
        {
            ResponseModel submitGamificationRuleModel = new ResponseModel();
            try
            {
                // The rule is flattened with ToKeyValue and the auth token joins the same form;
                // any failure becomes Success false with a generic message instead of an
                // exception.
                Dictionary<string, string> postParams = postGamificationRule.ToKeyValue();
                postParams.Add("auth",  authToken);
                submitGamificationRuleModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Gamification/SubmitRule", "POST", postParams, false);
            }
            catch (Exception ex)
            {
                submitGamificationRuleModel.Success = false;
                submitGamificationRuleModel.ErrorMessage = "Something went wrong";
                Console.WriteLine($"An Exception occured in SubmitGamificationRule {ex.Message}");
            }
            return submitGamificationRuleModel;
        }

    }
}
