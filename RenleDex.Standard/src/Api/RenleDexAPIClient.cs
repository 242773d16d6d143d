/*
 * Sets up the shared client state (JS runtime, base URL, database client, app code) and shows a
 * browser confirm dialog through JS interop.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using System.Net.Http;


namespace RenleDex.Standard.Api
{
    public class RenleDexAPIClient : BaseAPIClient
    {
        private static RenleDexAPIClient Instance = null; 

        public static RenleDexAPIClient GetInstance(DBManagerParams mParams)
        {
            Instance = new RenleDexAPIClient(mParams);
            return Instance;
        }

        private RenleDexAPIClient(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// Calls the browser's confirm function without awaiting it, so this returns at once and
        /// the user's answer is never read here.
        /// </summary>
        public void ForceAlert(string message, IJSRuntime JsRuntime = null)
        {
            runtime.InvokeAsync<string>("confirm", message);
        }

    }
}
