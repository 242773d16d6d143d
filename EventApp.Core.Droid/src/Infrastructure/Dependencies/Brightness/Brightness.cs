/*
 * Reads and sets the screen brightness of the main activity's window through the shared brightness
 * interface.
 */
using Android.App;
using Android.Views;
using Xamarin.Forms;

namespace EventApp.Core.Droid.Infrastructure.Dependencies.Brightness
{
    public class Brightness : Core.Infrastructure.Dependencies.Brightness.IBrightness
    {
        public float Get()
        {
            // Reading the attributes needs no UI thread, so the value is there before returning.
            return MainActivity.ThisStatic.Window.Attributes.ScreenBrightness;
        }

        public void Set(float brightness)
        {
            // Window changes are queued to the UI thread, so Set returns before it applies and a
            // Get straight after may see the old value.
            Device.BeginInvokeOnMainThread(() =>
            {
                var attributes = new WindowManagerLayoutParams();

                // Copying keeps the window's other settings, which a blank params object would
                // reset.
                attributes.CopyFrom(MainActivity.ThisStatic.Window.Attributes);
                attributes.ScreenBrightness = brightness;

                MainActivity.ThisStatic.Window.Attributes = attributes;
            });
        }
    }
}
