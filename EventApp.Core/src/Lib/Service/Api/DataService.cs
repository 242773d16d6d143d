/*
 * Fetches typed data through the resolved INetworkService and keeps a JSON copy of each fresh
 * result in the SQLite APIResponse table, keyed by URL. When the network returns a result, it is
 * serialized, stored in place of any earlier row for that URL, and returned with the flag true.
 * When there is no result but the response is marked as cached, the stored JSON for that URL is
 * deserialized and returned with the flag false. The tuple's bool therefore tells callers whether
 * the data came fresh from the network.
 */
using MvvmCross.Platform;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.Lib.Service.Api
{
    public class DataService : IDataService
    {
        private INetworkService _networkService;

        public DataService()
        {
            _networkService = Mvx.Resolve<INetworkService>();
        }

        public async Task<Tuple<T, bool>> GetDataFromApiAsync<T>(string parameter = null)
            where T : class
        {
            var response = await _networkService.GetDataFromApiAsync<T>(parameter);

            if (response.Result != null)
            {
                string cacheHeader = response.CacheHeader;
                // The cache header is stored with the result so the next request for this URL can
                // be checked against it.
                InsertOrUpdateAPIResult(new ApiResponse() { URL = response.URL, CacheHeader = cacheHeader, Repsonse = JsonConvert.SerializeObject(response.Result) });
                return new Tuple<T, bool>((T)response.Result, true);
            }
            else if (response.IsCached)
            {
                var networkCachedContent = await GetDataFromNetworkCacheAsync<T>(response.URL);
                return new Tuple<T, bool>((T)networkCachedContent, false);
            }
            else
            {
                // With no result and no cached copy, the caller gets null, because T is a class,
                // and false.
                return new Tuple<T, bool>(default(T), false);
            }
        }

        public async Task<object> GetDataFromNetworkCacheAsync<T>(string url)
            where T : class
        {
            var storedStuff = await Mvx.Resolve<ISQLiteService>().QueryAsync<ApiResponse>("Select *  from APIResponse where URL={0}", url);
            // Several rows for one URL would still work here, because only the first match is
            // read.
            if (storedStuff != null && storedStuff.Any())
            {
                return JsonConvert.DeserializeObject<T>(storedStuff.First().Repsonse);
            }

            return null;
        }

        private async Task<string> TryGetCacheHeaderForApiAsync(string url)
        {
            var storedStuff = await Mvx.Resolve<ISQLiteService>().QueryAsync<ApiResponse>("Select * from APIResponse where URL={0}", url);
            if (storedStuff != null && storedStuff.Any())
            {
                return storedStuff[0].CacheHeader;
            }
            return null;
        }

        private void InsertOrUpdateAPIResult(ApiResponse response)
        {
            var sqliteService = Mvx.Resolve<ISQLiteService>();
            // Deleting the URL's existing rows before inserting replaces the earlier copy instead
            // of adding a second one.
            sqliteService.ExecuteAsync("Delete from APIResponse where URL={0}", response.URL);
            sqliteService.InsertAsync(response);
        }
    }
}
