using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using Bumptech.Glide;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// App-wide helpers: the database and server parameters set up by MyApp, colours, the status
    /// bar, the start page and the texts of server error codes.
    /// </summary>
    public static class Util
    {
        public static DBManagerParams DBManagerParams { get; set; }

        public static void SetStatusBarColorTransparent(Activity activity)
        {
            activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            activity.Window.SetStatusBarColor(Color.Transparent);
        }

        /// <summary>
        /// A colour is dark when its perceived brightness is below half.
        /// </summary>
        public static bool IsColorDark(Color color)
        {
            double darkness = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            return darkness >= 0.5;
        }

        public static Color GetColorEx(this Context context, int resId)
        {
            return new Color(ContextCompat.GetColor(context, resId));
        }

        /// <summary>
        /// Dark status bar icons in day mode, light ones at night.
        /// </summary>
        public static void StatusBarColorLightDarkMode(Activity activity)
        {
            bool night = (activity.Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes;
            activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(night ? SystemUiFlags.Visible : SystemUiFlags.LightStatusBar);
        }

        /// <summary>
        /// The app starts again at its splash screen, which opens the current event; the screen it
        /// comes from (such as "AddEvent") is left behind with the rest of the task.
        /// </summary>
        public static Intent NavigateStartPage(Activity activity, string from)
        {
            Intent intent = new Intent(activity, typeof(SplashActivity));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
            return intent;
        }

        public static void HideKeyBoard(EditText editText, Activity activity)
        {
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// A tablet has a smallest screen width of 600 dp or more.
        /// </summary>
        public static bool IsTablet(Activity activity, DisplayMetrics metrics)
        {
            return activity.Resources.Configuration.SmallestScreenWidthDp >= 600;
        }

        /// <summary>
        /// Shows the first banner of the adverts (null: the event's own) in the advert bar, which a tap
        /// opens; the bar is hidden when there is none.
        /// </summary>
        public static void GenerateAdvertisement(Context context, List<EventAdvertisements> advertisements, int eventId, ImageView imageView, LinearLayout advertLayout, string authToken)
        {
            advertisements = advertisements ?? EventSQLClient.GetInstance(DBManagerParams).GetEventFromEventList(eventId).Result?.Advertisements;
            var advert = advertisements?.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.BannerUrl));
            advertLayout.Visibility = advert == null ? ViewStates.Gone : ViewStates.Visible;
            if (advert == null)
            {
                return;
            }
            Glide.With(context).Load(advert.BannerUrl).Into(imageView);
            imageView.Click += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(advert.PageUrl))
                {
                    context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(advert.PageUrl)));
                }
            };
        }

        /// <summary>
        /// The text of a server error code (string error_CODE), else the general error text.
        /// </summary>
        public static string GetErrorMessage(Context context, string apiCode)
        {
            int id = string.IsNullOrEmpty(apiCode) ? 0 : context.Resources.GetIdentifier("error_" + apiCode, "string", context.PackageName);
            return context.Resources.GetString(id != 0 ? id : Resource.String.generalErrorMessage);
        }
    }
}
