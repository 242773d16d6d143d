/*
 * Fetches the event's custom category items from the server with a POST that carries the auth
 * token. It stamps each item with the event id and saves the items with their children in the
 * local store before returning them. Any failure along the way is logged to the console and
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.Api
{
    public class CustomCategoryAPI : BaseAPIClient
    {
        /// <summary>
        /// The constructor is private, so this factory is the only way to get an instance, and
        /// every call creates a new client.
        /// </summary>
        public static CustomCategoryAPI GetInstance(DBManagerParams mParams)
        {
            return new CustomCategoryAPI(mParams);
        }

        private CustomCategoryAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// The event's information items, also kept in the local store; an empty list when the
        /// server cannot be reached.
        /// </summary>
        public async Task<List<CustomCategoryItem>> GetCustomCategories(string authToken, string eventId)
        {
            try
            {
                var items = await MakeRequest<List<CustomCategoryItem>>($"{BaseUrl}/CustomCategory/GetCustomCategories", "POST", new Dictionary<string, string> { { "auth", authToken } });
                // The string id is parsed with Convert.ToInt32, so "42" becomes 42. A non-numeric
                // id, or a null response list, throws here, after the request, and ends in the
                // catch.
                items.ForEach(x => x.EventId = Convert.ToInt32(eventId));
                DBClient.InsertOrReplaceAllRecordsWithChildren(items);
                return items;
            }
            catch (Exception ex)
            {
                // This catch also covers failures while saving, so an empty result does not by
                // itself mean the server had no items.
                Console.WriteLine($"An Exception occured in GetCustomCategories {ex.Message}");
                return new List<CustomCategoryItem>();
            }
        }
    }
}
