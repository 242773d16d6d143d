/*
 * Loads the event before the main screen appears. InitFromBundle picks the event code from the
 * bundle or else from the stored app config; Start then runs LoadEventAsync, which tries the
 * server, then the cache, then loops after an alert. A loaded event is stored on the event
 * service, and its minimum app version decides between the main and outdated screens.
 */
using System;
using System.Threading.Tasks;
using EventApp.Core.Lib;
using EventApp.Core.Lib.Utils;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using Newtonsoft.Json;

namespace EventApp.Core
{
	public class LoadEventViewModel : BaseViewModel
	{
		string EventCode { get; set; }
		bool SupressLoadingDialog { get; set; }

		public LoadEventViewModel ()
			: base("LoadEvent")
		{
			
		}

		/// <summary>
		/// A code taken from the stored config also hides the loading dialog; if neither source
		/// supplies one, EventCode stays null.
		/// </summary>
		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			if (parameters.Data.ContainsKey("EventCode")) 
			{
				EventCode = parameters.Data ["EventCode"];
			}
			else
			{
				var eventService = Mvx.Resolve<IEventService> ();
				eventService.LoadEvent ();
				if (!string.IsNullOrEmpty(eventService.AppConfig.EventCode))
				{
					EventCode = eventService.AppConfig.EventCode;
					SupressLoadingDialog = true;
				}
			}
		}

		public override void Start ()
		{
			base.Start ();
			// The load is not awaited, so Start returns at once; the empty continuation discards
			// the task's outcome, including any exception.
			LoadEventAsync (EventCode).ContinueWith((tr) => {});
		}


		async Task LoadEventAsync(string eventCode)
		{
			await Mvx.Resolve<ISQLiteService> ().InitializeDatabaseAsync ();

			Event eventItem;
			if (!SupressLoadingDialog)
				UserDialogs.Instance.ShowLoading (TextSource.GetText ("Loading"));
			
			// The first attempt asks the server, whose failures come back as a null event; the retry
			// below reads the event kept in the cache.
			var eventResults = await Mvx.Resolve<IFenvoLiaService> ().GetEventAsync (eventCode, fromCache: false);
			eventItem = eventResults.Item1;
			
			if (!SupressLoadingDialog)
				UserDialogs.Instance.HideLoading ();
			if (eventItem != null)
			{
				Mvx.Resolve<IEventService> ().Event = eventItem;
				AppVersionCheck (eventItem);
			} 
			else
			{
				IEventService eventService = Mvx.Resolve<IEventService> ();
				eventService.LoadEvent ();

				// Demo apps give up after one failed server call and close this screen; other
				// builds fall back to the cache.
				if (eventService.AppConfig.IsDemo)
				{
					await UserDialogs.Instance.AlertAsync (TextSource.GetText ("LoadFailed"));
					Close (this);
				} else
				{				
					var eventResultsProduction = await Mvx.Resolve<IFenvoLiaService> ().GetEventAsync (eventCode, fromCache: true);
					eventItem = eventResultsProduction.Item1;
									
					if (eventItem != null)
					{
						Mvx.Resolve<IEventService> ().Event = eventItem;
						AppVersionCheck (eventItem);
					} else
					{
						// With neither server nor cache, the user is alerted and the whole load,
						// database setup included, runs again, repeating until an event arrives.
						await Task.Delay(1000);
						await UserDialogs.Instance.AlertAsync (TextSource.GetText ("LoadFailedProduction"), null, TextSource.GetText ("TryAgain"));
						await Task.Delay(2000);
						await LoadEventAsync(eventCode);
					}
				}
			}
		}

		/// <summary>
		/// An equal version passes: MinAppVersion 3 opens the main screen on app version 3 but the
		/// outdated screen on version 2.
		/// </summary>
		void AppVersionCheck(Event eventItem)
		{
			if (eventItem.MinAppVersion <= Constants.AppVersion)
			{
				ShowViewModel<MainViewModel> ();
			}
			else
			{
				ShowViewModel<AppOutdatedViewModel> ();
			}
		}

	}
}
