/*
 * Portrait intro activity with no back button. It sets up analytics, then the base activity, then
 * the dialog library's current-activity lookup, and paints the status bar black.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using Acr.UserDialogs;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Android.Util;
using Android.Graphics;
using Java.Lang;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class IntroView : BaseView
	{
		public IntroView()
		{
			SupressBackButton = true;
		}

		protected override void OnCreate (Bundle bundle)
		{
			// This runs before base.OnCreate, so analytics is ready before any base setup runs.
			GAService.Instance.Initialize();
			base.OnCreate (bundle);

			Acr.UserDialogs.UserDialogs.Init(() => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
			SetContentView (Resource.Layout.IntroView);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
				Window.AddFlags (WindowManagerFlags.DrawsSystemBarBackgrounds);
				// Black has every channel at 0, so CalculateStatusBarColor leaves it black.
				Window.SetStatusBarColor (UiHelper.CalculateStatusBarColor (global::Android.Graphics.Color.Black));
			}
		}
	}
}
