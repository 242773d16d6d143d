/*
 * Shows long toasts on the given activity's UI thread, so callers on background threads can use
 * them. One shows a fixed rewards message; the other joins a glyph and a message with a space.
 */
using Android.App;
using Android.Widget;

namespace EventApp.CustomView.RewardsToastMessages
{
    /// <summary>
    /// Toasts that tell the user what they earned.
    /// </summary>
    public static class CustomToastMessageRewards
    {
        public static void DisplayRewardsToast(Activity activity)
        {
            activity.RunOnUiThread(() => Toast.MakeText(activity, Resource.String.rewardsToastMessage, ToastLength.Long).Show());
        }

        public static void DisplayDialogueToast(Activity activity, string glyph, string message)
        {
            activity.RunOnUiThread(() => Toast.MakeText(activity, glyph + " " + message, ToastLength.Long).Show());
        }
    }
}
