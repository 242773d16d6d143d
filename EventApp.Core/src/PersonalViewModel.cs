/*
 * Builds the personal screen from notifications and the user's favorite artists and program items,
 * shown as three titled groups. LoadDataAsync fills the notification list, keeps only section
 * items whose Id appears in the favorite tables, then calls LoadItems to rebuild GroupedItems.
 * HandleItemClickCommand turns a tapped entry into navigation to a detail view model, passing the
 * selected object as JSON in a bundle.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using EventApp.Core.Lib.ViewModels;

namespace EventApp.Core
{
	public class PersonalViewModel : BaseViewModel
	{
		private IFenvoLiaService _fenvoLiaService;
		private ISQLiteService _sqliteService;

		public MvxCommand<object> ItemClickCommand { get; set; }

		List<EventNotification> EventNotifications { get; set; }
		List<EventArtist> FavoriteArtists { get; set; }
		List<EventProgramItem> FavoriteProgramItems { get; set; }

		public PersonalViewModel() : base("Personal")
		{
			_sqliteService = Mvx.Resolve<ISQLiteService>();
			_fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();

			ItemClickCommand = new MvxCommand<object>(HandleItemClickCommand);
		}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);

			// The returned task is not awaited, so InitFromBundle returns before loading finishes;
			// GroupedItems appears later through the notification raised in LoadItems.
			LoadDataAsync().ContinueWith(tr => { });
		}

		/// <summary>
		/// Steps run strictly in order: both notification calls, then both favorite lists, with
		/// LoadItems last so every list is set before grouping. The RefreshResult from the second
		/// notification call is not used here.
		/// </summary>
		public async Task LoadDataAsync()
		{
			await LoadDataFromCacheAsync();
			// replace values with API results (if any)
			await LoadDataFromApiAsync();

			var favoriteArtists = await _sqliteService.QueryAsync<FavoriteArtist>("Select * from FavoriteArtist");

			var artistCache = await _fenvoLiaService.GetSectionArtistsAsync(true);

			// Rebuilt on every load; if the section result is null the list stays empty and
			// LoadItems shows the fallback entry. Favorites keep the order of the section's Items,
			// not of the table rows.
			FavoriteArtists = new List<EventArtist>();
			if (artistCache.Item1 != null)
			{
				foreach (var artist in artistCache.Item1.Items)
				{
					if (favoriteArtists.Any(arg => arg.Id == artist.Id))
					{
						FavoriteArtists.Add(artist);
					}
				}
			}

			var favoriteProgramItems = await _sqliteService.QueryAsync<FavoriteProgramItem>("Select * from FavoriteProgramItem");

			var programCache = await _fenvoLiaService.GetSectionProgramAsync(true);

			FavoriteProgramItems = new List<EventProgramItem>();
			if (programCache.Item1 != null) 
			{
				foreach (var programItem in programCache.Item1.Items)
				{
					if (favoriteProgramItems.Any(arg => arg.Id == programItem.Id))
					{
						FavoriteProgramItems.Add(programItem);
					}
				}
			}

			LoadItems();
		}

		async Task LoadDataFromCacheAsync()
		{

			// A null Item1 leaves EventNotifications null, which LoadItems treats like an empty
			// list.
			var eventNotificationCache = await _fenvoLiaService.GetNotificationsAsync(true);
			EventNotifications = eventNotificationCache.Item1;
			if (eventNotificationCache.Item1 != null)
			{
				EventNotifications = eventNotificationCache.Item1;
			}
		}

		/// <summary>
		/// A null Item1 keeps the list from the earlier call and returns UpdateFailed. The list is
		/// replaced only when Item2 is true, which returns UpdatedWithChanges; otherwise it returns
		/// UpdatedNoChanges.
		/// </summary>
		async Task<RefreshResult> LoadDataFromApiAsync()
		{
			var notifications = await _fenvoLiaService.GetNotificationsAsync(false);
			if (notifications.Item1 == null)
				return RefreshResult.UpdateFailed;

			if (notifications.Item2)
			{
				EventNotifications = notifications.Item1;
			}

			if (notifications.Item2)
				return RefreshResult.UpdatedWithChanges;

			return RefreshResult.UpdatedNoChanges;
		}

		public List<Grouping<string, object>> GroupedItems { get; set; }

		/// <summary>
		/// Always produces three groups in the order Notifications, FavoritesArtists,
		/// FavoritesProgram. A null or empty source still gets its group, holding one FallBackItem,
		/// so no section disappears.
		/// </summary>
		public void LoadItems()
		{
			var grouping = new List<Grouping<string, object>>();

			if (EventNotifications != null && EventNotifications.Any())
			{
				var notifications = new List<object>();
				foreach (var notification in EventNotifications)
				{
					notifications.Add(new NotificationViewModel(notification));
				}

				grouping.Add(new Grouping<string, object>(TextSource.GetText("Notifications"), notifications));
			}
			else
			{
				grouping.Add(new Grouping<string, object>(TextSource.GetText("Notifications"), new List<object>
				{
					new FallBackItem { Text = TextSource.GetText("NoNotifications") }
				}));
			}

			if (FavoriteArtists != null && FavoriteArtists.Any())
			{
				var favorites = new List<object>();
				foreach (var artist in FavoriteArtists)
				{
					// Item keeps the model so HandleItemClickCommand can tell artists from program
					// items.
					favorites.Add(new FavoriteViewModel { Text = artist.Title, Item = artist });
				}

				grouping.Add(new Grouping<string, object>(TextSource.GetText("FavoritesArtists"), favorites));
			}
			else
			{
				grouping.Add(new Grouping<string, object>(TextSource.GetText("FavoritesArtists"), new List<object>
				{
					new FallBackItem { Text = TextSource.GetText("NoFavorites") }
				}));
			}


			if (FavoriteProgramItems != null && FavoriteProgramItems.Any())
			{
				var favorites = new List<object>();
				foreach (var pItem in FavoriteProgramItems)
				{
					favorites.Add(new FavoriteViewModel { Text = pItem.Title, Item = pItem });
				}

				grouping.Add(new Grouping<string, object>(TextSource.GetText("FavoritesProgram"), favorites));
			}
			else
			{
				grouping.Add(new Grouping<string, object>(TextSource.GetText("FavoritesProgram"), new List<object>
				{
					new FallBackItem { Text = TextSource.GetText("NoFavorites") }
				}));
			}

			GroupedItems = grouping;

			RaisePropertyChanged(() => GroupedItems);
		}

		/// <summary>
		/// Other item types, such as FallBackItem, are ignored. A program item with an Artist opens
		/// the artist detail; a favorite whose Item is not an EventProgramItem is serialized as an
		/// EventArtist.
		/// </summary>
		private void HandleItemClickCommand(object item)
		{
			if (item is NotificationViewModel)
			{
				((NotificationViewModel)item).ClickCommand.Execute(null);
				return;
			}

			if (item is FavoriteViewModel)
			{
				var favorite = item as FavoriteViewModel;
				var bundle = new MvxBundle();
				if (favorite.Item is EventProgramItem)
				{
					var programItem = favorite.Item as EventProgramItem;
					if (programItem.Artist != null)
					{
						Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "Artist", programItem.Title);
						bundle.Data.Add("Artist", JsonConvert.SerializeObject(programItem.Artist));
						ShowViewModel<ArtistDetailViewModel>(bundle);
						return;
					}

					Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "ProgramItem", programItem.Title);
					bundle.Data.Add("ProgramItem", JsonConvert.SerializeObject(new ProgramItemViewModel(programItem, TextSource.GetText("Location"))));
					ShowViewModel<ProgramDetailViewModel>(bundle);
					return;
				}
				bundle.Data.Add("Artist", JsonConvert.SerializeObject(favorite.Item as EventArtist));
				ShowViewModel<ArtistDetailViewModel>(bundle);
			}
		}
	}

	/// <summary>
	/// Row read from the FavoriteProgramItem table; its Id is matched against EventProgramItem.Id.
	/// </summary>
	public class FavoriteProgramItem
	{
		public int Id { get; set; }
	}

	public class NotificationDummy
	{
	}

	/// <summary>
	/// Row read from the FavoriteArtist table; its Id is matched against EventArtist.Id.
	/// </summary>
	public class FavoriteArtist
	{
		public int Id { get; set; }
	}
}
