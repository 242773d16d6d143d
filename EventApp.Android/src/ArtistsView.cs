/*
 * Fragment listing artists with a search box. OnCreateView inflates the bound layout, reloads the
 * list on each search edit and starts the first data load. Neither call is awaited, and their
 * results are dropped.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

using EventApp.Core;

namespace EventApp.Android
{
	[global::Android.Runtime.Register("eventapp.android.ArtistsView")]
	public class ArtistsView : BaseFragment
	{
		public ArtistsViewModel ArtistsViewModel
		{
			get { return this.ViewModel as ArtistsViewModel; }
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.ArtistsView, null);

			// The binding has set SearchQuery by now; the loaded list is filtered anew.
			view.FindViewById<EditText> (Resource.Id.search).TextChanged += (sender, e) => {
				// Edits made before the first load has produced Items are ignored, so typing never
				// starts the initial load.
				if (ArtistsViewModel != null && ArtistsViewModel.Items != null)
					ArtistsViewModel.LoadItems().ContinueWith(tr => {});
			};

			// Skipped when ViewModel is not an ArtistsViewModel.
			if (ArtistsViewModel != null)
				ArtistsViewModel.LoadDataIfNeededAsync().ContinueWith(tr => {});
			return view;
		}
	}
}
