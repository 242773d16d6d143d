/*
 * Gives fragments pull-to-refresh. Once started, a fragment whose layout holds a
 * swipeRefreshLayout becomes that layout's listener. Each pull asks a BaseViewModel to refresh,
 * then shows a short toast that names the outcome, drawn in the event's theme color.
 */
using System.Drawing;

using Acr.UserDialogs;

using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;

using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;

using EventApp.Core;
using System;

namespace EventApp.Android
{
	public class BaseFragment : MvxFragment, SwipeRefreshLayout.IOnRefreshListener
	{
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override void OnStart() {
			base.OnStart ();

			// The layout is looked up on every start because the view can be recreated; a layout
			// without this id simply gets no pull-to-refresh.
			var swipeLayout = (SwipeRefreshLayout)View.FindViewById (Resource.Id.swipeRefreshLayout);
			if (swipeLayout != null)
				swipeLayout.SetOnRefreshListener (this);
		}

		public async void OnRefresh()
		{
			var swipeLayout = (SwipeRefreshLayout)View.FindViewById (Resource.Id.swipeRefreshLayout);
			if (swipeLayout != null) 
			{
				var viewmodel = this.ViewModel as BaseViewModel;
				if (viewmodel != null) 
				{
					var result = await viewmodel.RefreshAsync ();

					string message = "";
					// The outcome texts come from the view model's text source; the two success
					// texts take the lower-cased title as their format argument, so a title of
					// "Program" is shown as "program".
					switch (result) {
						case RefreshResult.UpdatedWithChanges:
							message = string.Format (viewmodel.TextSource.GetText ("RefreshUpdated"), viewmodel.Title.ToLower ());
							break;
						case RefreshResult.UpdatedNoChanges:
							message = string.Format (viewmodel.TextSource.GetText ("RefreshNoChanges"), viewmodel.Title.ToLower ());
							break;
							case RefreshResult.UpdateFailed:
							message = viewmodel.TextSource.GetText ("RefreshFailed");
							break;
					}
					var config = new ToastConfig(message);
					config.Duration = new TimeSpan(0,0,2);
					config.MessageTextColor = System.Drawing.Color.White;
					// Only the RGB channels of the theme color are kept and alpha is forced to
					// 255, so the toast background is opaque.
					config.BackgroundColor = System.Drawing.Color.FromArgb (255, viewmodel.Event.Theme.PrimaryColor.R, viewmodel.Event.Theme.PrimaryColor.G, viewmodel.Event.Theme.PrimaryColor.B);
					config.MessageTextColor = System.Drawing.Color.White;
					UserDialogs.Instance.Toast (config);
				}
				// This runs whether or not the view model was a BaseViewModel, so the spinner also
				// stops when no refresh was made.
				swipeLayout.Refreshing = false;
			}
		}
 	}
}
