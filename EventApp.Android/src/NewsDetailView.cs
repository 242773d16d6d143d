using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class NewsDetailView : BaseView
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.NewsDetailView);

			// The news item gets the home news row; the image takes the list's item template.
			var newslist = FindViewById<MvxListView> (Resource.Id.NewsList);
			newslist.Adapter = new HomeAdapter (this, (IMvxAndroidBindingContext)BindingContext);
		}
	}
}
