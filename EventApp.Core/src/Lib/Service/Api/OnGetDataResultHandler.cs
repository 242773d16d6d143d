/*
 * Callback type that receives an ApiResult, declared outside ApiResult's namespace.
 */
namespace FenvoLia.UI.Core.Lib.Service.Api
{
    public delegate void OnGetDataResultHandler(EventApp.Core.Lib.Service.Api.ApiResult result);
}
