using System.Threading.Tasks;
using Ext.Lib;

namespace EventApp.Core.Lib.Service.Api
{
    public interface INetworkService
    {
        
        /// <summary>
        /// Returns an untyped ApiResult; T only selects the endpoint, as GetUrl shows.
        /// </summary>
        Task<ApiResult> GetDataFromApiAsync<T>(string parameters = null);
        Task<ApiResult> PostDataFromApiAsync<T>(object[] paramters);
        string GetUrl<T>(string parameter);
    }
}
