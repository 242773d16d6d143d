using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace EventApp.CustomAndHud
{
    /// <summary>
    /// The progress HUD: one at a time, over the screen, not cancelable. It may be shown and
    /// dismissed from any thread.
    /// </summary>
    public class CustomAndHudDialog
    {
        public static CustomAndHudDialog Shared { get; } = new CustomAndHudDialog();

        private Dialog dialog;
        private readonly Handler uiThread = new Handler(Looper.MainLooper);

        public enum MaskType
        {
            None,
            Clear,
            Black,
            Gradient,
        }

        /// <summary>
        /// A progress below 0 spins; the mask only dims what is behind.
        /// </summary>
        public void Show(Context context, string status, int progress, MaskType maskType)
        {
            Show(context, progress < 0 ? status : status + " " + progress + "%");
        }

        public void Show(Context context, string status)
        {
            uiThread.Post(() =>
            {
                dialog?.Dismiss();
                dialog = new Dialog(context);
                var content = new LinearLayout(context);
                content.AddView(new ProgressBar(context));
                content.AddView(new TextView(context) { Text = status });
                dialog.SetContentView(content);
                dialog.SetCancelable(false);
                dialog.Show();
            });
        }

        public void Dismiss()
        {
            uiThread.Post(() =>
            {
                dialog?.Dismiss();
                dialog = null;
            });
        }
    }
}
