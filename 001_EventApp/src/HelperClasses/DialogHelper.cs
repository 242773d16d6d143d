using Android.Content;
using System;
using Android.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Message dialogs; they are shown on the UI thread, whichever thread asks.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// A message with one button; onClose gets true once the button is pressed.
        /// </summary>
        public static void ShowSuccessMsg(Activity activity, string buttonText, string message, Action<bool> onClose, bool cancelable)
        {
            activity.RunOnUiThread(() => new AlertDialog.Builder(activity)
                .SetMessage(message)
                .SetCancelable(cancelable)
                .SetPositiveButton(buttonText, (sender, e) => onClose?.Invoke(true))
                .Show());
        }

        /// <summary>
        /// A message with a retry and a cancel button; onChoice gets true for retry, false for cancel.
        /// </summary>
        public static void RetryOrCancel(Activity activity, string message, string retryText, string cancelText, Action<bool> onChoice, bool cancelable = false)
        {
            activity.RunOnUiThread(() => new AlertDialog.Builder(activity)
                .SetMessage(message)
                .SetCancelable(cancelable)
                .SetPositiveButton(retryText, (sender, e) => onChoice?.Invoke(true))
                .SetNegativeButton(cancelText, (sender, e) => onChoice?.Invoke(false))
                .Show());
        }
   

        /// <summary>
        /// How long ago a time was, short for display ("5 min") and in words for TalkBack.
        /// </summary>
        public static (string, string) DiffDateTime(Context context, DateTime utcTime)
        {
            var diff = DateTime.UtcNow - utcTime.ToUniversalTime();
            if (diff.TotalMinutes < 1)
                return ("now", "just now");
            if (diff.TotalHours < 1)
                return ((int)diff.TotalMinutes + " min", (int)diff.TotalMinutes + " minutes ago");
            if (diff.TotalDays < 1)
                return ((int)diff.TotalHours + " h", (int)diff.TotalHours + " hours ago");
            return ((int)diff.TotalDays + " d", (int)diff.TotalDays + " days ago");
        }
    }
}
