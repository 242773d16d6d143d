/*
 * Fragment showing the programme as a grouped list with a search box. It inflates the bound
 * layout, attaches a GroupedAdapter on the fragment's binding context, reloads the list on each
 * search edit and starts the first load.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

using EventApp.Core;
using EventApp.Android.Lib.Adapters;

namespace EventApp.Android
{
	[global::Android.Runtime.Register("eventapp.android.ProgramView")]
	public class ProgramView : BaseFragment
	{
		public ProgramViewModel ProgramViewModel
		{
			get { return this.ViewModel as ProgramViewModel; }
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.ProgramView, null);
			var programlist = view.FindViewById<MvxListView> (Resource.Id.ProgramList);
			programlist.Adapter = new GroupedAdapter (Context, (IMvxAndroidBindingContext)this.BindingContext);

			// The binding has set SearchQuery by now; the loaded list is filtered anew.
			view.FindViewById<EditText> (Resource.Id.search).TextChanged += (sender, e) => {
				// Edits made before Items exists are ignored, so typing never starts the initial
				// load. LoadItems runs unawaited and its result is dropped.
				if (ProgramViewModel != null && ProgramViewModel.Items != null)
					ProgramViewModel.LoadItems().ContinueWith(tr => {});
			};

			// Skipped when ViewModel is not a ProgramViewModel.
			if (ProgramViewModel != null)
				ProgramViewModel.LoadDataIfNeededAsync().ContinueWith(tr => {});
			return view;
		}
	}
}
