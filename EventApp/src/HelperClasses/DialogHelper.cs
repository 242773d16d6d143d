using System;
using Android.App;
using Android.Content;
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
        /// How long ago a time (UTC) was: short for display ("5m") and in words for TalkBack ("5 minutes
        /// ago"); a week or more gives the date.
        /// </summary>
        public static (string, string) DiffDateTime(Context context, DateTime utcTime)
        {
            TimeSpan ago = DateTime.UtcNow - DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            if (ago.TotalMinutes < 1)
            {
                return ("now", "just now");
            }
            if (ago.TotalHours < 1)
            {
                return ((int)ago.TotalMinutes + "m", (int)ago.TotalMinutes + " minutes ago");
            }
            if (ago.TotalDays < 1)
            {
                return ((int)ago.TotalHours + "h", (int)ago.TotalHours + " hours ago");
            }
            if (ago.TotalDays < 7)
            {
                return ((int)ago.TotalDays + "d", (int)ago.TotalDays + " days ago");
            }
            string date = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(true, utcTime);
            return (date, date);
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
    }
}
