using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Brings the participant's user state of an event (dialogue items read and answered on any
    /// device) from the server into the local store.
    /// </summary>
    public class APIClient : BaseAPIClient
    {
        public static APIClient getInstance()
        {
            return new APIClient(Util.DBManagerParams);
        }

        private APIClient(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// Asks for the state changed since the stored LastModified and marks the stored items
        /// read or answered as the server says; nothing the device knows is unmarked.
        /// </summary>
        public async Task SetStateFromServer(string authToken, int eventId)
        {
            try
            {
                var store = SQLClient.getInstance().getUserStateStore(eventId) ?? new UserStateStore { EventId = eventId };
                var state = await MakeRequest<ServerState>($"{BaseUrl}/UserState/GetUserState?auth={Uri.EscapeDataString(authToken)}&modifiedSince={Uri.EscapeDataString(store.LastModified ?? string.Empty)}", "GET", null);
                var dialogues = DialogueSQLClient.GetInstance(Util.DBManagerParams);
                foreach (var notification in await dialogues.GetRecords<Notification>(x => x.eventId == eventId))
                {
                    if (state.ReadIds.Contains(notification.Id))
                    {
                        dialogues.UpdateIsReadDialogue(notification.Id);
                    }
                    if (state.AnsweredIds.Contains(notification.Id))
                    {
                        dialogues.UpdateNotificationAnswred(notification.Id);
                    }
                }
                store.LastModified = state.LastModified;
                SQLClient.getInstance().SetUserStateStore(store);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in SetStateFromServer {ex.Message}");
            }
        }

        private class ServerState
        {
            public List<int> ReadIds { get; set; } = new List<int>();
            public List<int> AnsweredIds { get; set; } = new List<int>();
            public string LastModified { get; set; }
        }
    }
}
