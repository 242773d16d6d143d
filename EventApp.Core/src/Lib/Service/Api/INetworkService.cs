/*
 * Partial interface with a typed GET that returns an ApiResult and a POST whose parameters fill
 * URL placeholders.
 */
using System.Threading.Tasks;

namespace EventApp.Core.Lib.Service.Api
{
    public partial interface INetworkService
    {
        Task<ApiResult> GetDataFromApiAsync<T>(string parameter = null);
        Task<ApiResult> PostDataFromApiAsync<T>(params object[] parameters);
    }
}
