/*
 * Static app-wide settings: two version values, the default namespace, the API base URL, analytics
 * and crash-reporting keys, image key strings and an MD5 helper slot. ApiEndpoint is static
 * readonly, so the environment variable is read once, when the class is first initialized.
 */
using FFImageLoading.Helpers;
namespace EventApp.Core.Lib.Utils
{
    public static class Constants
    {
        public const int AppVersion = 2;
        public const string FenvoLiaVersion = "1.1.0";

        public const string DefaultNameSpace = "EventApp";

        /// <summary>
        /// Every API URL is built from this base plus "Api/"; the environment variable
        /// EVENTAPP_API_ENDPOINT sets it.
        /// </summary>
        public static readonly string ApiEndpoint = System.Environment.GetEnvironmentVariable("EVENTAPP_API_ENDPOINT") ?? "https://cms.example/";
        
		public const string GoogleAnalyticsId = "YOUR_GOOGLE_ANALYTICS_ID";

        public static string NoImage= "NoImage";
        public static string ErrorImage= "ErrorImage";
        public static string ClearImage= "ClearImage";
        public static string MobileCenterKeyAndroid = "YOUR_MOBILE_CENTER_KEY_ANDROID";
        public static string MobileCenterKeyiOS = "YOUR_MOBILE_CENTER_KEY_IOS";

        /// <summary>
        /// Starts as null; unlike the constants, this is a mutable static field that can be
        /// assigned at run time and is then shared by all code that reads it.
        /// </summary>
        public static IMD5Helper FFImageLoadingMD5Helper = null;
        
    }
}
