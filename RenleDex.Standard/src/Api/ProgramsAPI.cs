/*
 * Fetches the event's programme items with an authorised POST. It tags each item with the numeric
 * event id, writes the items and their children to the local store, and returns them. Errors are
 * logged and replaced by an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.Api
{
    public class ProgramsAPI : BaseAPIClient
    {
        /// <summary>
        /// Each call builds a new client from the params; the constructor is private.
        /// </summary>
        public static ProgramsAPI GetInstance(DBManagerParams mParams)
        {
            return new ProgramsAPI(mParams);
        }

        private ProgramsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// The event's programme items, also kept in the local store; an empty list when the
        /// server cannot be reached.
        /// </summary>
        public async Task<List<ProgramItems>> GetPrograms(string authToken, string eventId)
        {
            try
            {
                var items = await MakeRequest<List<ProgramItems>>($"{BaseUrl}/Program/GetPrograms", "POST", new Dictionary<string, string> { { "auth", authToken } });
                // Convert.ToInt32 runs once per item, so "7" gives every item an EventId of 7. Bad
                // input throws here and the catch returns an empty list.
                items.ForEach(x => x.EventId = Convert.ToInt32(eventId));
                DBClient.InsertOrReplaceAllRecordsWithChildren(items);
                return items;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in GetPrograms {ex.Message}");
                return new List<ProgramItems>();
            }
        }
    }
}
