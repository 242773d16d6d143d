using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using RenleDex.Standard.DB;
using RenleDex.Standard.Platforms;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// What the API clients share: the server, the local store and the one HTTP call they all make.
    /// </summary>
    public abstract class BaseAPIClient
    {
        private static readonly HttpClient httpClient = new HttpClient();

        protected IJSRuntime runtime;
        protected string BaseUrl;
        protected IRenleDexDBRepo DBClient;
        protected string AppCode;
        protected Platform platform;

        /// <summary>
        /// Sends the form values url-encoded with a POST, or a GET with no body, and reads the JSON
        /// answer into T. An answer that is not a success status throws HttpRequestException, as a
        /// server that cannot be reached does; the callers catch both. Callers pass false for
        /// showAlert on calls made in the background; no alert can be shown off the browser.
        /// </summary>
        protected async Task<T> MakeRequest<T>(string url, string method, Dictionary<string, string> form, bool showAlert = true)
        {
            using (var request = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (form != null && method != "GET")
                {
                    request.Content = new FormUrlEncodedContent(form);
                }
                using (var response = await httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
