/*
 * Maps the default display's current rotation to the shared landscape or portrait value.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Display;
using Android.Runtime;
using Android.Views;

namespace EventApp.Core.Droid.Infrastructure.Dependencies.DeviceOrientation
{
    public class DeviceOrientation : Core.Infrastructure.Dependencies.DeviceOrientation.IDeviceOrientation
    {
        public Core.Infrastructure.Dependencies.DeviceOrientation.DeviceOrientation GetOrientation()
        {
            // The window service comes back as a Java object and must be cast to the window
            // manager to reach the display.
            var rotation = Application.Context.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>().DefaultDisplay.Rotation;
            // 90 and 270 degrees turn the display sideways, so they count as landscape; 0 and 180
            // fall through to portrait.
            if (rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270)
            {
                return Core.Infrastructure.Dependencies.DeviceOrientation.DeviceOrientation.Landscape;
            }
            return Core.Infrastructure.Dependencies.DeviceOrientation.DeviceOrientation.Portrait;
        }
    }
}
