/*
 * Outcome of a data request: the URL, the returned object, an error flag, whether it was cached,
 * and the cache header.
 */
namespace EventApp.Core
{
    public class ApiResult
    {
        public string URL { get; set; }
        public object Result { get; set; }
        public bool ErrorOccured { get; set; }
        public bool IsCached { get; set; }
        public string CacheHeader { get; set; }
    }
}
