/*
 * Contract for async data access: a typed API fetch returned with a flag, and a cache lookup keyed
 * by URL that returns an untyped object.
 */
using System;
using System.Threading.Tasks;

namespace EventApp.Core.Lib.Service.Api
{
    public interface IDataService
    {
       Task<Tuple<T, bool>> GetDataFromApiAsync<T>(string parameter = null) where T : class;
       Task<object> GetDataFromNetworkCacheAsync<T>(string url) where T : class;
    }
}
