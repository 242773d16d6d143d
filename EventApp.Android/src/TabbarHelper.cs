using Android.App;
using Android.Support.Design.Widget;
using MvvmCross.Platform;
using MvvmCross.Plugins.Color.Droid;

using EventApp.Core;

namespace EventApp.Android
{
	public static class TabbarHelper
	{
		/// <summary>
		/// Colours the tab bar in the event's tab bar colour and gives each tab the icon of its view
		/// model class name, e.g. "HomeViewModel" gets the drawable tab_home.
		/// </summary>
		public static void SetTabs(Activity activity, TabLayout tabLayout, string[] viewModelNames)
		{
			tabLayout.SetBackgroundColor (Mvx.Resolve<IEventService> ().Event.Theme.TabbarColor.ToAndroidColor ());

			for (var i = 0; i < viewModelNames.Length && i < tabLayout.TabCount; i++) {
				var name = "tab_" + viewModelNames[i].Replace ("ViewModel", "").ToLower ();
				tabLayout.GetTabAt (i).SetIcon (activity.Resources.GetIdentifier (name, "drawable", activity.PackageName));
			}
		}
	}
}
