/*
 * Portrait activity listing the weather. The list gets a WeatherAdapter built from the activity's
 * binding context and a reference to the list itself.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

using EventApp.Android.Lib.Adapters;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class WeatherView : BaseView
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.WeatherView);

			var weatherlist = FindViewById<MvxListView> (Resource.Id.WeatherList);
			weatherlist.Adapter = new WeatherAdapter (this, (IMvxAndroidBindingContext)BindingContext, weatherlist);
		}
	}
}
