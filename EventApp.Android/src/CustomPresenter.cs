/*
 * Adjusts the intent that the presenter builds for each view model request. The outdated-app
 * screen, and in demo mode also the main screen, start in a fresh task that clears the activities
 * behind them, so back cannot return to earlier screens.
 */
using Android.Content;

using EventApp.Core;

using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;
using Android.Content.PM;

namespace EventApp.Android
{
	public class CustomPresenter : MvxAndroidViewPresenter
	{
		protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
		{
			var intent = base.CreateIntentForRequest(request);

			if (request.ViewModelType == typeof(EventApp.Core.MainViewModel) ||
			    request.ViewModelType == typeof(EventApp.Core.AppOutdatedViewModel)) 
			{
				var eventService = Mvx.Resolve<IEventService> ();
				if (eventService.AppConfig.IsDemo)
					intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
			}

			if (request.ViewModelType == typeof(EventApp.Core.AppOutdatedViewModel))
			{
				// SetFlags replaces the flags the base intent carried instead of adding to them.
				intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
			}

			return intent;
		}
	}
}
