// Backend stand-in: the CMS calls of the MvvmCross app (/Api/...).
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class CmsApi
    {
        public static void Map(WebApplication app, DataStore data)
        {
        }
    }
}
