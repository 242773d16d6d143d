/*
 * Reports the running app's Android package name to shared code, read afresh on every access.
 */
using Android.App;

namespace EventApp.Core.Droid.Infrastructure.Dependencies.ApplicationInfo
{
    public class ApplicationInfo : Core.Infrastructure.Dependencies.ApplicationInfo.IApplicationInfo
    {
        public string Package => Application.Context.PackageName;
    }
}
