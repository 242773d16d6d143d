/*
 * Records user actions as UsageData rows in a local store and later uploads them to the server in
 * batches. Each Track method builds one record holding an action, a type, an item id, the auth
 * token, the app id and a UTC timestamp, then adds it through the shared repository.
 * SyncUsageDataToServer reads all stored records, posts them 50 at a time through UsageDataAPI,
 * and deletes each batch after its post returns. Init must run first: until it sets a non-empty
 * base URL and a non-zero app id, every Track and sync call does nothing. Exceptions thrown inside
 * these methods are caught and written to the console rather than passed to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Interface;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;

namespace RenleDex.Standard.Analytics
{
    public class AnalyticsClient
    {
        #region Member Variables

        /// <summary>
        /// Created lazily by Instance and read by the constructor, so instances built before the
        /// singleton exists get no copied settings.
        /// </summary>
        private static AnalyticsClient instance;
        /// <summary>
        /// Static, so the last Init call on any instance replaces the repository that every
        /// instance writes to and reads from.
        /// </summary>
        private static IRenleDexDBRepo DBClient;
        /// <summary>
        /// Kept only so SyncUsageDataToServer can build UsageDataAPI with the same settings; the
        /// constructor does not copy it.
        /// </summary>
        private DBManagerParams DBParams;

        private string _baseUrl;
        /// <summary>
        /// Together with _baseUrl this acts as the on switch: every public method returns without
        /// work while the URL is null or empty or the app id is 0.
        /// </summary>
        private int _appId;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the base URL and app id from the singleton as they are at construction time, so
        /// later Init calls on the singleton do not reach instances made earlier. During the first
        /// Instance read the singleton is still null, so it starts with empty settings.
        /// </summary>
        public AnalyticsClient()
        {
            if (instance != null)
            {
                _baseUrl = instance._baseUrl;
                _appId = instance._appId;
            }
        }

        /// <summary>
        /// Creates the singleton on first read and returns that same object afterwards; it stays
        /// disabled until Init is called on it.
        /// </summary>
        public static AnalyticsClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnalyticsClient();

                }
                return instance;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Call this before tracking: it sets the enabling URL and app id and builds the
        /// repository. The base URL comes from dbParams, so params with an empty BaseUrl keep
        /// tracking off even with a non-zero app id; for example, Init with an empty BaseUrl and
        /// app id 7 still leaves tracking disabled. Calling it again overwrites all four values.
        /// </summary>
        public void Init(DBManagerParams dbParams,int appId)
        {
            _baseUrl = dbParams.BaseUrl;
            _appId = appId;
            DBParams = dbParams;
            DBClient = new DatabaseFactory(dbParams).RenleDexDbClient;
        }
        #endregion

        #region Sync

        /// <summary>
        /// Drains the local queue in batches of at most 50. With 120 stored records the loop posts
        /// 50 and deletes them, re-reads 70, posts 50, then posts 20, and stops when a re-read is
        /// null or empty. The loop can end only once each posted batch's ids are gone from the
        /// store by the next read. Any exception from reading or posting ends the whole run, and
        /// unsent records remain for the next call.
        /// </summary>
        public async Task SyncUsageDataToServer()
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = await DBClient.GetRecords<UsageData>(ConstantsHelper.UsageDataStoreName);
                    while (usageData != null && usageData.Any())
                    {
                        // Materialised with ToList so that the same objects that are posted also
                        // supply the ids to delete.
                        var top50UsageDataItems = usageData.Take(50).ToList();
                        UsageDataContainer usageDataContainer = new UsageDataContainer();
                        usageDataContainer.UsageData = top50UsageDataItems;
                        // A failed post throws, so its batch is not deleted and stays queued.
                        await UsageDataAPI.GetInstance(DBParams).PostAnalyticsUsageData(usageDataContainer);
                        // Only the ids of the batch just posted are removed, so records stored
                        // during the post stay queued.
                        var ids = top50UsageDataItems.Select(x => x.Id).ToList();
                        // Delete The Records That Are Synced
                        DBClient.DeleteRecordsByIds<UsageData>(ids, ConstantsHelper.UsageDataStoreName);
                        // Reading the whole store again, rather than skipping ahead, also picks up
                        // records added while the batch was in flight.
                        usageData = await DBClient.GetRecords<UsageData>(ConstantsHelper.UsageDataStoreName);
                    };
                }
                catch (Exception ex)
                {
                    // The exception is only logged, so the caller sees a completed task whether or
                    // not every batch was sent.
                    Console.WriteLine("An Exception occured in SyncUsageDataToServer" + ex.Message);
                }
            }
        }

        #endregion 

        #region Class Methods

        /// <summary>
        /// Unlike the other trackers, this one stores no real item id: ItemId is the fixed text
        /// "not logged".
        /// </summary>
        public void TrackUserUpdate(string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "Update",
                        AppId = _appId,
                        ItemId = "not logged",
                        Auth = auth,
                        Type = "User",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    // Writes only to the local store, and nothing is uploaded until
                    // SyncUsageDataToServer posts it. The store name must match the one the sync
                    // reads.
                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackUserUpdate " + ex.Message);
                }
            }
        }

        /// <summary>
        /// ItemId is the program id as a decimal string, so 42 becomes "42"; the trackers below
        /// that take int ids convert them the same way.
        /// </summary>
        public void TrackProgramView(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackProgramView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Same record shape as TrackProgramView, told apart only by Type "Information".
        /// </summary>
        public void TrackInfoView(int infoId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = infoId.ToString(),
                        Auth = auth,
                        Type = "Information",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackInfoView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Stores the id of the event being switched to, with Action "Change" and Type "Event".
        /// </summary>
        public void TrackChangeEvent(int neweventId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "Change",
                        AppId = _appId,
                        ItemId = neweventId.ToString(),
                        Auth = auth,
                        Type = "Event",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackChangeEvent " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Paired with TrackRemoveFromMyProgram: both use Type "Program" and differ only in Action.
        /// </summary>
        public void TrackAddToMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "AddToMyProgram",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackAddToMyProgram " + ex.Message);
                }
            }
        }

        public void TrackRemoveFromMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "RemoveFromMyProgram",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackRemoveFromMyProgram " + ex.Message);
                }
            }
        }
        /// <summary>
        /// The only async tracker: the record is built and added on a thread-pool thread through
        /// Task.Run. Because the task is awaited, exceptions thrown inside it surface at the await
        /// and are caught below. Type comes from the caller, Action is fixed to "List", and the id
        /// goes into ItemId.
        /// </summary>
        public async Task TrackViewAppear(string type, int eventId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        UsageData usageData = new UsageData
                        {
                            Action = "List",
                            AppId = _appId,
                            ItemId = eventId.ToString(),
                            Auth = auth,
                            Type = type,
                            DateTimeUtc = DateTime.UtcNow
                        };

                        DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackViewAppear " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Action defaults to "VirtualMeetings" but the caller can override it, while Type always
        /// stays "VirtualMeetings".
        /// </summary>
        public void TrackVirtualMeetingClick(int programId, string auth, string action = "VirtualMeetings")
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = action,
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "VirtualMeetings",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackVirtualMeetingClick " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Type defaults to "Dialogue" and may be overridden, while Action is always "View".
        /// </summary>
        public void TrackDialogueView(int dialogueId, string auth, string type = "Dialogue")
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = dialogueId.ToString(),
                        Auth = auth,
                        Type = type,
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackDialogueView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Participant views use the same "View" action with Type "Participant".
        /// </summary>
        public void TrackParticipantView(int participantId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = participantId.ToString(),
                        Auth = auth,
                        Type = "Participant",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackParticipantView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Evaluation and program question clicks both record a program id under Type "Program";
        /// only their Action values tell them apart.
        /// </summary>
        public void TrackEvaluationQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "EvaluationQuestion",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackEvaluationQuestionClick " + ex.Message);
                }
            }
        }
        public void TrackProgramQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "ProgramQuestion",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackProgramQuestionClick " + ex.Message);
                }
            }
        }

        /// <summary>
        /// ItemId holds the platform string exactly as passed, which may be null or empty, rather
        /// than a numeric id.
        /// </summary>
        public void TrackGetLinkPopupOpen(string platform, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "OpenGetLinkPopUp",
                        AppId = _appId,
                        ItemId = platform,
                        Auth = auth,
                        Type = "DirectLink",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackGetLinkPopupOpen " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Takes the auth token first and the event id second, the reverse of the other trackers,
        /// and stores the event id string without conversion.
        /// </summary>
        public void TrackActivityFeedLoading(string auth, string eventId)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "Loading",
                        AppId = _appId,
                        ItemId = eventId,
                        Auth = auth,
                        Type = "ActivityFeed",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord<UsageData>(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackActivityFeedLoading " + ex.Message);
                }
            }
        }

        #endregion
    }
}
