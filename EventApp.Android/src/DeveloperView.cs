/*
 * Portrait-only activity whose whole screen is the DeveloperView layout, set once the base
 * activity is created.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class DeveloperView : BaseView
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.DeveloperView);
		}
	}
}
