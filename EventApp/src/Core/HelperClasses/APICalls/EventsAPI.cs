using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;

namespace EventApp.Core.HelperClasses.APICalls
{
    /// <summary>
    /// The server's answer to a change of event: a session for the new event, or an error code.
    /// </summary>
    public class ChangeEventResponse
    {
        public bool Valid { get; set; }
        public string SessionIdentifier { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The event calls of the RenleDex server.
    /// </summary>
    public class EventsAPI : BaseAPIClient
    {
        public static EventsAPI GetInstance(DBManagerParams mParams)
        {
            return new EventsAPI(mParams);
        }

        private EventsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// Moves the session to the event whose code is given. Null when the server cannot be
        /// reached.
        /// </summary>
        public async Task<ChangeEventResponse> ChangeEvent(string authToken, string eventId, string eventCode, string deviceType)
        {
            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken ?? string.Empty },
                    { "eventId", eventId },
                    { "eventCode", eventCode ?? string.Empty },
                    { "deviceType", deviceType }
                };
                return await MakeRequest<ChangeEventResponse>($"{BaseUrl}/Event/ChangeEvent", "POST", postParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in ChangeEvent {ex.Message}");
                return null;
            }
        }
    }
}
