/*
 * Uploads a batch of usage records to the analytics report endpoint as a form POST; callers get a
 * fresh client from GetInstance each time.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Interface;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    public class UsageDataAPI : BaseAPIClient
    {
        private static UsageDataAPI Instance;

        /// <summary>
        /// Builds a new client on every call and replaces the static field.
        /// </summary>
        public static UsageDataAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new UsageDataAPI(mParams);
            return Instance;
        }

        private UsageDataAPI(DBManagerParams mParams)
        {
            this.runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        #region Method Declaraions

        /// <summary>
        /// Errors are logged and thrown on, so callers keep the records of a failed post.
        /// </summary>
        public async Task PostAnalyticsUsageData(UsageDataContainer usageDataRecords)
        {
            try
            {
                // The whole container is flattened into form fields, and no auth field is added.
                Dictionary<string, string> contMap = APIHelper.ToKeyValue(usageDataRecords);
                // The string response is discarded, so success means only that no exception was
                // thrown.
                await MakeRequest<string>(BaseUrl + "/Analytics/ReportUsageData", "POST", contMap, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in PostAnalyticsUsageData " + ex.Message);
                throw;
            }
        }

        #endregion
    }
}
