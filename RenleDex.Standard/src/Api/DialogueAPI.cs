using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.Api
{
    public class DialogueAPI : BaseAPIClient
    {
        public static DialogueAPI GetInstance(DBManagerParams mParams)
        {
            return new DialogueAPI(mParams);
        }

        private DialogueAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// Fetches the event's dialogue items with their options and linked items and stores them in
        /// place of the event's stored ones; what the device already knows as read or answered stays
        /// so. The time of the request is kept as the event's LastNotificationRequestTime. Returns
        /// null when the server cannot be reached or refuses the session.
        /// </summary>
        public async Task<List<Notification>> GetNotifications(string authToken, string eventId)
        {
            try
            {
                int id = Convert.ToInt32(eventId);
                var postParams = new Dictionary<string, string> { { "auth", authToken } };
                var notifications = await MakeRequest<List<Notification>>($"{BaseUrl}/Dialogue/GetNotifications", "POST", postParams);
                var stored = await DBClient.GetRecords<Notification>(x => x.eventId == id, ConstantsHelper.NotificationsStoreName);
                foreach (var notification in notifications)
                {
                    var old = stored.FirstOrDefault(x => x.Id == notification.Id);
                    notification.eventId = id;
                    notification.IsRead |= old?.IsRead == true;
                    notification.IsAnswered |= old?.IsAnswered == true;
                }
                DBClient.DeleteRecordsWithChildren<Notification>(x => x.eventId == id, ConstantsHelper.NotificationsStoreName);
                DBClient.InsertOrReplaceAllRecordsWithChildren(notifications, ConstantsHelper.NotificationsStoreName);
                var time = await DBClient.GetRecordById<RequestedTimeUtility>(id, ConstantsHelper.RequestedTimeUtilityStoreName) ?? RequestedTimeUtility.Instanstiate();
                time.eventid = id;
                time.LastNotificationRequestTime = DateTime.UtcNow;
                DBClient.InsertOrReplaceRecordWithChildren(time, ConstantsHelper.RequestedTimeUtilityStoreName);
                return notifications;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in GetNotifications {ex.Message}");
                return null;
            }
        }
    }
}
