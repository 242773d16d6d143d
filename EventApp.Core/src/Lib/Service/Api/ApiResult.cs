/*
 * Holds the outcome of one API call: an error flag, the returned CacheDate header, a not-modified
 * flag, the URL and the deserialized body.
 */
using FenvoLia.UI.Core.Lib.Service.Api;

namespace EventApp.Core.Lib.Service.Api
{
    public class ApiResult
    {
        public bool ErrorOccured { get; set; }
        public string CacheHeader { get; set; }
        public bool IsCached { get; set; }

        public string URL { get; set; }

        public object Result { get; set; }

        public OnGetDataResultHandler OnGetDataResult { get; set; }
    }
}
