/*
 * Shows the info tab as a bound fragment: it inflates the info layout, gives its list a grouped
 * adapter built on this fragment's binding context, then starts the view model's load without
 * waiting for it.
 */
using MvvmCross.Droid.Support.V4;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

using EventApp.Core;
using EventApp.Android.Lib.Adapters;
using Android.Support.V7.Widget;

namespace EventApp.Android
{
    [global::Android.Runtime.Register("eventapp.android.InfoView")]
    public class InfoView : BaseFragment
    {
		/// <summary>
		/// No members beyond the typed view model; refresh comes from BaseFragment.
		/// </summary>
		public InfoViewModel InfoViewModel
		{
			get { return this.ViewModel as InfoViewModel; }
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// With no parent passed, the root's layout params from XML are not applied.
			var view = this.BindingInflate(Resource.Layout.InfoView, null);
			var infolist = view.FindViewById<MvxListView> (Resource.Id.InfoList);
			infolist.Adapter = new GroupedAdapter (Context, (IMvxAndroidBindingContext)this.BindingContext);

			// The empty continuation only discards the task, so a load failure is not handled or
			// shown here.
			if (InfoViewModel != null)
				InfoViewModel.LoadDataIfNeeded().ContinueWith(tr => {});
			return view;
		}
    }
}
