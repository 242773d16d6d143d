using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

using EventApp.Core;
using EventApp.Core.Lib.ViewModels;
using EventApp.Android.Lib.Adapters;

namespace EventApp.Android
{
	[global::Android.Runtime.Register("eventapp.android.TeamsView")]
	public class TeamsView : BaseFragment
	{
		public TeamsViewModel TeamsViewModel
		{
			get { return this.ViewModel as TeamsViewModel; }
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// TeamsViewModel has no refresh of its own, so the layout has no swipeRefreshLayout.
			var view = this.BindingInflate(Resource.Layout.TeamsView, null);
			var teamslist = view.FindViewById<MvxListView> (Resource.Id.TeamsList);
			var adapter = new GroupedAdapter (Context, (IMvxAndroidBindingContext)this.BindingContext);
			// The team, the standings row and the matches get their own rows; the prompts are plain text.
			adapter.ItemTemplates[typeof(SelectedTeamViewModel)] = Resource.Layout.row_selected_team;
			adapter.ItemTemplates[typeof(DummyTeam)] = Resource.Layout.row_team_text;
			adapter.ItemTemplates[typeof(DummyStandings)] = Resource.Layout.row_team_text;
			adapter.ItemTemplates[typeof(MatchViewModel)] = Resource.Layout.row_match;
			adapter.ItemTemplates[typeof(string)] = Resource.Layout.row_team_message;
			teamslist.Adapter = adapter;

			if (TeamsViewModel != null)
				TeamsViewModel.LoadDataIfNeededAsync().ContinueWith(tr => {});
			return view;
		}
	}
}
