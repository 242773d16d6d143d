/*
 * Calls the participant segment endpoints to check whether segments are complete, fetch the
 * questions and post answers, each as a POST carrying the auth token as a form field. A successful
 * answer post with a positive event id triggers local cleanup: unanswered Notification records are
 * deleted and the event's RequestedTimeUtility timestamps are reset. The three request methods log
 * failures and return false or a default result instead of throwing.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.DB.IndexedDB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    public class SegmentsAPI : BaseAPIClient
    {
        private static SegmentsAPI Instance;

        /// <summary>
        /// Each call builds a new client and overwrites the static field, so nothing is reused
        /// between calls.
        /// </summary>
        public static SegmentsAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new SegmentsAPI(mParams);
            return Instance;
        }
        /// <summary>
        /// Copies the JS runtime, base URL, app code and platform from the params and builds its
        /// own repository; the platform value picks the deletion path below.
        /// </summary>
        private SegmentsAPI(DBManagerParams mParams)
        {
            this.runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
            this.platform = mParams.Platform;
        }

        #region Method Declaraions
        /// <summary>
        /// Returns false on any failure, including a null result, because reading Completed on null
        /// throws inside the try.
        /// </summary>
        public async Task<bool> CheckSegmentsCompletedStatus(string authToken)
        {
            bool segmentsCompleted = false;
            try
            {
                Dictionary<string, string> contMap = new Dictionary<string, string>();
                contMap.Add("auth", authToken);
                var result = await MakeRequest<SegmentCompletedResponseModel>(BaseUrl + "/Participant/SegmentCompleted", "POST", contMap, false);
                segmentsCompleted = result.Completed;
            }
            catch (Exception ex)
            {
                segmentsCompleted = false;
                Console.WriteLine("An Exception occured in CheckSegmentsCompletedStatus " + ex.Message);
            }
            return segmentsCompleted;
        }

        /// <summary>
        /// The form fields are the flattened answer object plus "auth". Cleanup runs only when the
        /// post succeeds and eventId is above 0, so an eventId of 0 skips it. If cleanup throws,
        /// the catch logs it, but response already holds the success, so the method still returns
        /// true.
        /// </summary>
        public async Task<bool> SendSegmentsResponse(string authToken, int eventId, SegmentResponseObject segmentResponses)
        {
            var response = new ResponseModel();
            try
            {
                Dictionary<string, string> contMap = APIHelper.ToKeyValue(segmentResponses);
                contMap.Add("auth", authToken);
                response = await MakeRequest<ResponseModel>(BaseUrl + "/Participant/SegmentResponse", "POST", contMap, false);
                if (response.Success && eventId > 0)
                {
                    await PerformDialoguesDeletionOnSegmentResponse(eventId);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SendSegmentsResponse " + ex.Message);
            }
            return response?.Success == true;
        }

        /// <summary>
        /// On an exception, the empty object created up front is returned rather than null; a null
        /// result from the request would be returned as null.
        /// </summary>
        public async Task<ParticipantSegment> GetParticipantSegmentQuestions(string authToken)
        {
            ParticipantSegment ParticipantSegment = new ParticipantSegment();
            try
            {
                Dictionary<string, string> contMap = new Dictionary<string, string>() { { "auth", authToken } };
                ParticipantSegment = await MakeRequest<ParticipantSegment>(BaseUrl + "/Participant/ParticipantSegmentQuestions", "POST", contMap, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetParticipantSegmentQuestions " + ex.Message);
            }
            return ParticipantSegment;
        }

        /// <summary>
        /// Has no try/catch, so its exceptions reach the caller.
        /// </summary>
        public async Task PerformDialoguesDeletionOnSegmentResponse(int eventId)
        {
            // On Xamarin, unanswered notifications are deleted by predicate along with their child
            // records. Other platforms read them from the notifications store and delete them by
            // id, skipping the delete when none are found.
            if (platform == Platform.XAMARIN)
            {
                DBClient.DeleteRecordsWithChildren<Notification>(x => !x.IsAnswered);
            }
            else
            {
                var notifications = await DBClient.GetRecords<Notification>(x => x.IsAnswered == false, ConstantsHelper.NotificationsStoreName);
                if (notifications != null && notifications.Any())
                {
                    DBClient.DeleteRecordsByIds<Notification>(notifications.Select(x => x.Id).ToList(), ConstantsHelper.NotificationsStoreName);
                }
            }

            // Looked up by the event id; if no record exists, nothing is reset.
            var requestTimeUtility = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
            if (requestTimeUtility != null)
            {
                // Both timestamps are set to the same fixed past value built here.
                requestTimeUtility.NotificationDatetime = new DateTime(2000, 1, 1);
                requestTimeUtility.LastNotificationRequestTime = new DateTime(2000, 1, 1);
                DBClient.UpdateRecord<RequestedTimeUtility>(requestTimeUtility, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
        }
        #endregion
    }
}
