/*
 * Table row holding a URL, its cache header and the text stored under Repsonse.
 */
namespace EventApp.Core
{
    public class ApiResponse
    {
        public string URL { get; set; }
        public string CacheHeader { get; set; }
        public string Repsonse { get; set; }
    }
}
