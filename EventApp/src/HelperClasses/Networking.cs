/*
 * Reports whether the device has a connected active network. A missing connectivity service or no
 * active network gives false.
 */
using Android.Content;
using Android.Net;

namespace EventApp.HelperClasses
{
    public static class Networking
    {
        public static bool IsNetworkAvailable(Context context)
        {
            var connectivity = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            return connectivity?.ActiveNetworkInfo?.IsConnected == true;
        }
    }
}
