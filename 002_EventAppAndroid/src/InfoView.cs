using MvvmCross.Droid.Support.V4;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

using EventApp.Core;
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
    }
}
