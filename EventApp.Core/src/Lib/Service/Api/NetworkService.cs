/*
 * Builds API URLs from the type a call deserializes into, sends GET or POST requests over a single
 * lazily created HttpClient, and reports every outcome as an ApiResult instead of throwing. Before
 * a GET, the CacheDate value stored for the same URL is read through ISQLiteService and sent back
 * as a request header. A 200 response is deserialized to T and its CacheDate header kept, a 304
 * marks the result as cached, and any other status or exception sets ErrorOccured. The Apis table,
 * filled in the constructor, is the only source of endpoint names, so every T passed in must be
 * registered there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FenvoLia.UI.Core.Lib.Service.Api;
using EventApp.Core.Lib.Utils;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace EventApp.Core.Lib.Service.Api
{
    public class NetworkService : INetworkService
    {
        HttpClient _httpClientInstance;

        /// <summary>
        /// Maps the type a call deserializes into to the path after "Api/"; a "{0}"-style
        /// placeholder marks where parameters are inserted.
        /// </summary>
        Dictionary<Type, string> Apis = new Dictionary<Type, string>();

        public NetworkService()
        {
            InitApis();
        }

        public async Task<ApiResult> GetDataFromApiAsync<T>(string parameter = null)
        {
            return await HttpRequestAsync<T>(parameter);
        }

        /// <summary>
        /// Runs the whole request on a pool thread through Task.Run. An unregistered T, a malformed
        /// URL, the 15-second timeout and a JSON error all land in the catch, which returns an
        /// error result with no URL.
        /// </summary>
        public async Task<ApiResult> HttpRequestAsync<T>(string parameter = null)
        {
            ApiResult apiResult = null;

            apiResult = await Task.Run(async () =>
            {
                try
                {
                    var url = GetUrl<T>(parameter);

                    //Get Previous Header
                    var cachedHeader = await TryGetCacheHeaderForUrlAsync(url);

                    var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
                    var response = new HttpResponseMessage();
                    // The header is added only when a value was stored for this URL, so a request
                    // with no stored data carries no cache date.
                    if (!string.IsNullOrEmpty(cachedHeader))
                        request.Headers.Add("CacheDate", cachedHeader);

                    //Send request
                    response = await HttpClientInstance.SendAsync(request);
                    string responseFromApi = "";
                    switch (response.StatusCode)
                    {
                        //200, Ok.
                        case System.Net.HttpStatusCode.OK:
                            responseFromApi = await response.Content.ReadAsStringAsync();
                            apiResult = new ApiResult
                            {
                                ErrorOccured = false,
                                CacheHeader = null,
                                Result = default(T),
                                URL = url
                            };

                            // Deserialization runs after the result object is built, so malformed
                            // JSON throws into the catch and the caller gets an error result
                            // instead.
                            apiResult.Result = JsonConvert.DeserializeObject<T>(responseFromApi);

                            // Keeps the first CacheDate value from the response; without that
                            // header, CacheHeader stays null.
                            if (response.Headers.TryGetValues("CacheDate", out var values) && values.Any())
                            {
                                apiResult.CacheHeader = values.First();
                            }

                            break;
                        //500, Internal Server Error.
                        case System.Net.HttpStatusCode.InternalServerError:
                            apiResult = new ApiResult
                            {
                                ErrorOccured = true,
                                CacheHeader = null,
                                Result = default(T),
                                URL = url
                            };
                            break;
                        //304, Not Modified
                        case System.Net.HttpStatusCode.NotModified:
                            // Result stays null here, so IsCached is the only sign that previously
                            // stored data still applies.
                            apiResult = new ApiResult
                            {
                                ErrorOccured = false,
                                CacheHeader = null,
                                IsCached = true,
                                URL = url
                            };
                            break;
                        default:
                            apiResult = new ApiResult
                            {
                                ErrorOccured = true,
                                CacheHeader = null,
                                Result = default(T),
                                URL = url
                            };
                            //Unknowen / Internet connection timeout or something.
                            break;
                    }
                }
                catch (Exception)
                {
                    apiResult = new ApiResult
                    {
                        ErrorOccured = true,
                        CacheHeader = null,
                        Result = default(T)
                    };
                }

                return apiResult;
            });

            return apiResult;
        }

        /// <summary>
        /// Created on first use and reused by every later request from this instance; its 15-second
        /// timeout surfaces as an exception that the request methods catch.
        /// </summary>
        HttpClient HttpClientInstance
        {
            get
            {
                if (_httpClientInstance == null)
                {
                    _httpClientInstance = new HttpClient();
                    _httpClientInstance.Timeout = new TimeSpan(0, 0, 15);// 15 seconds.
                }
                return _httpClientInstance;
            }
        }

        /// <summary>
        /// Looks up the path registered for T and joins it under the endpoint and "Api". A path
        /// with a placeholder and a non-empty parameter is formatted: List&lt;EventNotification&gt;
        /// with "ABC" yields .../Api/EventNotifications/GetEvent?eventcode=ABC. An unregistered T
        /// throws KeyNotFoundException.
        /// </summary>
        public string GetUrl<T>(string parameter)
        {
            var apiName = Apis[typeof(T)];

            if (apiName.Contains("{0}") && !string.IsNullOrEmpty(parameter))
            {
                return Path.Combine(Constants.ApiEndpoint, "Api", string.Format(apiName, parameter));
            }

            // Plain paths get the parameter appended as a further segment, so Event with "ABC"
            // yields .../Api/Event/ABC. A null parameter is treated as empty.
            return Path.Combine(Constants.ApiEndpoint, "Api", apiName, parameter ?? "");
        }

        async Task<string> TryGetCacheHeaderForUrlAsync(string url)
        {
            // Returns the CacheHeader of the first matching APIResponse row; a null or empty
            // result list gives null.
            var apiResults = await Mvx.Resolve<ISQLiteService>().QueryAsync<ApiResponse>("Select * from APIResponse where URL={0}", url);
            if (apiResults != null && apiResults.Any())
            {
                return apiResults[0].CacheHeader;
            }
            return null;

        }


        /// <summary>
        /// Replaces the dictionary created by the field initializer; Add throws if the same type is
        /// registered twice.
        /// </summary>
        void InitApis()
        {
            Apis = new Dictionary<Type, string>();
            Apis.Add(typeof(string), "EventPreview");
            // Its three placeholders are filled in order by PostDataFromApiAsync, not by GetUrl.
            Apis.Add(typeof(NotificationDummy), "EventNotifications/register?platform={0}&eventcode={1}&token={2}");
            Apis.Add(typeof(Event), "Event");
            Apis.Add(typeof(SectionHome), "EventSectionHome");
            Apis.Add(typeof(SectionInfo), "EventSectionInfo");
            Apis.Add(typeof(SectionArtists), "EventSectionArtists");
            Apis.Add(typeof(SectionProgram), "EventSectionProgram");
            Apis.Add(typeof(SectionTeams), "EventSectionTeams");
            Apis.Add(typeof(List<Tweet>), "EventTweets");
            Apis.Add(typeof(WeatherForecast), "EventWeather");
            Apis.Add(typeof(List<EventNotification>), "EventNotifications/GetEvent?eventcode={0}");

        }


        /// <summary>
        /// Sends a bodyless POST and reports only success or failure; Result, URL and CacheHeader
        /// are never set on the returned object.
        /// </summary>
        public async Task<ApiResult> PostDataFromApiAsync<T>(params object[] parameters)
        {
            var apiResult = new ApiResult();

            await Task.Run(async () =>
            {
                try
                {

                    // With an empty parameter GetUrl skips its format branch, so the placeholders
                    // survive and string.Format fills them in order. For NotificationDummy with
                    // (1, "ABC", "tok") the query becomes platform=1&eventcode=ABC&token=tok.
                    var url = string.Format(GetUrl<T>(""), parameters);
                    var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url));

                    var response = await HttpClientInstance.SendAsync(request);
                    switch (response.StatusCode)
                    {
                        //200, Ok.
                        case System.Net.HttpStatusCode.OK:
                            // Only 200 counts as success; the return leaves the lambda before the
                            // error flag below is set.
                            apiResult.ErrorOccured = false;
                            return;
                    }
                    apiResult.ErrorOccured = true;
                }
                catch (Exception)
                {
                    apiResult.ErrorOccured = true;
                }
            });

            return apiResult;
        }
    }
}
