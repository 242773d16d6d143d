/*
 * Portrait activity showing one artist. After setting the layout, it gives the detail list an
 * ArtistDetailAdapter on the activity's binding context, so the rows bind to the same view model.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class ArtistDetailView : BaseView
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.ArtistDetailView);
			var detaillist = FindViewById<MvxListView> (Resource.Id.ArtistDetailList);
			detaillist.Adapter = new ArtistDetailAdapter (this, (IMvxAndroidBindingContext)BindingContext);
		}
	}
}
