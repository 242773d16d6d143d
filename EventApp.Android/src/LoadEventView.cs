using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace EventApp.Android
{
	/// <summary>
	/// Shown while the event loads. NoHistory, so it leaves the back stack once the event opens.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
	public class LoadEventView : BaseView
	{
		public LoadEventView()
		{
			SupressBackButton = true;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// The first screen when the app has a config, so its alerts need the dialogs set up here.
			Acr.UserDialogs.UserDialogs.Init(() => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
		}
	}
}
