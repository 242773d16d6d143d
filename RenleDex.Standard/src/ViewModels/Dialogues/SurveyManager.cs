/*
 * Buffers a participant's answers to the steps of one survey in memory and posts all of them to
 * the server in one request. After a successful post, it writes the sent selections back onto the
 * matching locally stored options. Callers add answers step by step with AddOrUpdateResponse and
 * may read them back through HasResponseItems and PickCorrectResponseList. They finish with
 * SubmitSurveyResponse. The buffer is never cleared here, so a repeated submit sends the same
 * items again.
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

namespace RenleDex.Standard.ViewModels.Dialogues
{
    /// <summary>
    /// Collects the responses to the steps of one survey and sends them together when the survey
    /// is finished.
    /// </summary>
    public class SurveyManager : BaseAPIClient
    {
        private readonly int surveyId;
        /// <summary>
        /// Holds at most one entry per step, keyed by NotificationId, in the order the steps were
        /// last answered.
        /// </summary>
        private readonly List<Item> responses = new List<Item>();

        /// <summary>
        /// Copies the connection settings from mParams into the base client and opens the local
        /// database through DatabaseFactory. SubmitSurveyResponse relies on BaseUrl and DBClient.
        /// </summary>
        public SurveyManager(int surveyId, DBManagerParams mParams)
        {
            this.surveyId = surveyId;
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        public bool HasResponseItems => responses.Any();

        /// <summary>
        /// The responses to the pick-the-correct-answer steps.
        /// </summary>
        public List<Item> PickCorrectResponseList => responses.Where(x => x.Type == DialoguesItemType.CorrectAnswerChoice).ToList();

        /// <summary>
        /// Keeps a copy of the step's options, replacing an earlier response to the same step.
        /// </summary>
        public void AddOrUpdateResponse(int itemId, DialoguesItemType type, List<NotificationOption> options)
        {
            // Removing first keeps one entry per step. Answering step 7 twice leaves only the
            // second set of options, and that entry moves to the end of the list.
            responses.RemoveAll(x => x.NotificationId == itemId);
            // The options are copied into new objects that carry only the id and the answer
            // fields. Later changes the caller makes to its own option objects therefore do not
            // alter what is sent or written back.
            responses.Add(new Item
            {
                NotificationId = itemId,
                Type = type,
                Options = options.Select(x => new NotificationOption { Id = x.Id, NotificationId = x.NotificationId, IsSelected = x.IsSelected, NotificationItemGivenRank = x.NotificationItemGivenRank, GivenScaleValue = x.GivenScaleValue }).ToList()
            });
        }

        /// <summary>
        /// Sends every collected response; the stored options then keep what was sent.
        /// </summary>
        public async Task<ResponseStatus> SubmitSurveyResponse(string authToken)
        {
            try
            {
                // The survey id and every buffered item go into the post parameters through
                // ToKeyValue; the auth token is added as one more field.
                var postParams = new { SurveyId = surveyId, Items = responses }.ToKeyValue();
                postParams.Add("auth", authToken);
                var response = await MakeRequest<ResponseModel>($"{BaseUrl}/Dialogue/SubmitSurveyResponse", "POST", postParams);
                // A reply without Success leaves the local store untouched.
                if (!response.Success)
                {
                    return ResponseStatus.Failed;
                }
                foreach (var option in responses.SelectMany(x => x.Options))
                {
                    // An option with no local row is skipped. On an option that has one, only the
                    // three answer fields are overwritten.
                    var stored = await DBClient.GetRecordById<NotificationOption>(option.Id);
                    if (stored != null)
                    {
                        stored.IsSelected = option.IsSelected;
                        stored.NotificationItemGivenRank = option.NotificationItemGivenRank;
                        stored.GivenScaleValue = option.GivenScaleValue;
                        DBClient.UpdateRecord(stored);
                    }
                }
                return ResponseStatus.Success;
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                // An HTTP 401 raised by the request maps to UnAuthorized. Any other exception,
                // including other HTTP errors, is written to the console and maps to Retry.
                return ResponseStatus.UnAuthorized;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in SubmitSurveyResponse {ex.Message}");
                return ResponseStatus.Retry;
            }
        }
    }
}
