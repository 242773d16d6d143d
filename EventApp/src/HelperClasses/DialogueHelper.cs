/*
 * Posts an options-dialogue response to the server and, when it is accepted, writes each option
 * back to the local database. A private client takes the runtime, base URL, database client and
 * app code from the DBManagerParams. Submit turns every outcome into a ResponseStatus instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.HelperClasses
{
    public static class DialogueHelper
    {
        /// <summary>
        /// Sends the participant's response to an options dialogue (the options in their given
        /// order, rank, selection and scale value); once the server has it, the stored options keep
        /// it.
        /// </summary>
        public static Task<ResponseStatus> SubmitOptionsDialogueReponse(string authToken, DialoguesItemType type, List<NotificationOption> options, DBManagerParams mParams)
        {
            return new OptionsClient(mParams).Submit(authToken, type, options);
        }

        private class OptionsClient : BaseAPIClient
        {
            public OptionsClient(DBManagerParams mParams)
            {
                runtime = mParams.JSRuntime;
                BaseUrl = mParams.BaseUrl;
                DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
                AppCode = mParams.AppCode;
            }

            public async Task<ResponseStatus> Submit(string authToken, DialoguesItemType type, List<NotificationOption> options)
            {
                try
                {
                    // Type and options become the post fields, and the auth token is added as a
                    // field of its own.
                    var postParams = new { Type = type, Options = options }.ToKeyValue();
                    postParams.Add("auth", authToken);
                    var response = await MakeRequest<ResponseModel>($"{BaseUrl}/Dialogue/SubmitOptionsResponse", "POST", postParams);
                    // A response the server marks unsuccessful gives Failed, whereas a thrown
                    // error gives Retry.
                    if (!response.Success)
                    {
                        return ResponseStatus.Failed;
                    }
                    // Local records are updated only after the server accepts, so a rejected
                    // submit leaves the database as it was.
                    options.ForEach(x => DBClient.UpdateRecord(x));
                    return ResponseStatus.Success;
                }
                catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return ResponseStatus.UnAuthorized;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"An Exception occured in SubmitOptionsDialogueReponse {ex.Message}");
                    return ResponseStatus.Retry;
                }
            }
        }
    }
}
