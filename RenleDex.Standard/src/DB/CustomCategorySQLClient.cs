/*
 * Reads custom category items from the shared SQLite store. It can read one item by id or all
 * items of an event, narrowed by the participant's groups string.
 */
using System.Collections.Generic;
using System.Linq;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// The local store of the information items (CustomCategoryItem rows).
    /// </summary>
    public class CustomCategorySQLClient : RenleDexSQLClient
    {
        /// <summary>
        /// This hides the base GetInstance, so callers of this type get a CustomCategorySQLClient.
        /// </summary>
        public static new CustomCategorySQLClient GetInstance(DBManagerParams mParams)
        {
            return new CustomCategorySQLClient(mParams);
        }

        private CustomCategorySQLClient(DBManagerParams mParams) : base(mParams)
        {
        }

        public CustomCategoryItem GetItemFromCustomCategoryList(int id)
        {
            // .Result does not block, because the base returns an already completed Task.
            return GetRecordById<CustomCategoryItem>(id).Result;
        }

        public List<CustomCategoryItem> GetCustomCategoryListWithParticipantGroups(int eventId, string groups)
        {
            // All of the event's rows are read with their children, then handed to
            // FilterListForParticipantGroups together with the groups string.
            return GetRecords<CustomCategoryItem>(x => x.EventId == eventId).Result.FilterListForParticipantGroups(groups);
        }
    }
}
