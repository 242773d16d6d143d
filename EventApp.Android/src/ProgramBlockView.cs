/*
 * Builds one day's programme grid by hand, without binding. OnCreate starts the view model's load,
 * and ShowDay runs on the UI thread only when that load returns true. ShowDay clears both layouts
 * and rebuilds them from the view model's days, hours, locations and items. A day button loads
 * that day and redraws; an item button passes its tag to the view model.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using EventApp.Core;

namespace EventApp.Android
{
	/// <summary>
	/// The block programme of one day: a button per day, then a column of hours and a column per
	/// location holding its items; tapping an item opens it.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class ProgramBlockView : BaseView
	{
		public ProgramBlockViewModel ProgramBlockViewModel
		{
			get { return ViewModel as ProgramBlockViewModel; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.ProgramBlockView);
			ProgramBlockViewModel.LoadAsync ().ContinueWith (tr => {
				// A faulted or cancelled load, or a false result, leaves the screen empty.
				// Checking Status first keeps Result from being read on a faulted task, where it
				// would throw.
				if (tr.Status == TaskStatus.RanToCompletion && tr.Result)
					RunOnUiThread (ShowDay);
			});
		}

		private void ShowDay ()
		{
			var viewModel = ProgramBlockViewModel;
			var days = FindViewById<LinearLayout> (Resource.Id.days);
			days.RemoveAllViews ();
			for (var i = 0; i < viewModel.Days.Count; i++) {
				// Copies the loop index so each button's handler captures its own day, not the
				// final value of i.
				var day = i;
				// The selected day's button is disabled to mark it as current.
				var button = new Button (this) { Text = viewModel.FormatDateForDisplay (viewModel.Days[i]), Enabled = i != viewModel.SelectedDay };
				button.Click += (sender, e) => {
					viewModel.LoadProgramForDay (day);
					ShowDay ();
				};
				days.AddView (button);
			}

			var blocks = FindViewById<LinearLayout> (Resource.Id.blocks);
			blocks.RemoveAllViews ();
			var hours = Column (blocks, "");
			foreach (var hour in viewModel.TimeBlocks)
				hours.AddView (new TextView (this) { Text = hour.ToString ("00") + ":00" });

			for (var i = 0; i < viewModel.Locations.Count; i++) {
				var column = Column (blocks, viewModel.Locations[i].Name);
				// ProgramItems runs in step with Locations: the items at index i go under location
				// i.
				foreach (var item in viewModel.ProgramItems[i]) {
					var tag = item.Tag;
					var block = new Button (this) { Text = item.Start.ToString ("HH:mm") + " " + item.Title };
					block.Click += (sender, e) => viewModel.HandleBlockClick (tag);
					column.AddView (block);
				}
			}
		}

		private ViewGroup Column (ViewGroup blocks, string title)
		{
			var column = (ViewGroup)LayoutInflater.Inflate (Resource.Layout.block_column, blocks, false);
			column.AddView (new TextView (this) { Text = title });
			blocks.AddView (column);
			return column;
		}
	}
}
