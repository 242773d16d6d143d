using Android.App;
using Android.Content.PM;
using Android.OS;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class AppOutdatedView : BaseView
	{
		/// <summary>
		/// The screen opens on a cleared task, so there is nothing to go back to.
		/// </summary>
		public AppOutdatedView()
		{
			SupressBackButton = true;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.AppOutdatedView);
		}
	}
}
