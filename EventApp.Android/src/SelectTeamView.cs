using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using EventApp.Core;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class SelectTeamView : BaseView
	{
		public SelectTeamViewModel SelectTeamViewModel
		{
			get { return ViewModel as SelectTeamViewModel; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.SelectTeamView);

			// The binding has set QueryText by the time this runs, so the list follows each keystroke.
			FindViewById<EditText> (Resource.Id.teamQuery).TextChanged += (sender, e) => SelectTeamViewModel.Search ();
		}
	}
}
