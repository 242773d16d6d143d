/*
 * Adds GetUrl to INetworkService, returning a string for a type argument T and a string parameter.
 */
using System.Threading.Tasks;

namespace EventApp.Core.Lib.Service.Api
{
    public partial interface INetworkService
    {
        string GetUrl<T>(string parameter);
    }
}
