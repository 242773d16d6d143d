/*
 * Portrait activity for the personal list. A GroupedAdapter on the activity's binding context
 * fills the list, with NotificationViewModel entries mapped to their own row layout before the
 * adapter is attached.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

using EventApp.Core.Lib.ViewModels;
using EventApp.Android.Lib.Adapters;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class PersonalView : BaseView
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.PersonalView);
			// Favourites and fallback rows show their Text in the list's item template.
			var adapter = new GroupedAdapter (this, (IMvxAndroidBindingContext)BindingContext);
			// The mapping is keyed by the entry's exact type and must be in place before the
			// adapter is set on the list.
			adapter.ItemTemplates[typeof(NotificationViewModel)] = Resource.Layout.row_notification;
			FindViewById<MvxListView> (Resource.Id.PersonalList).Adapter = adapter;
		}
	}
}
