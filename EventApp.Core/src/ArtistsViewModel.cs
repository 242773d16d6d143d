/*
 * Lists a section's artists, filtered by a search text and marked with favorites stored in SQLite.
 * On first load it shows the cached section, then asks the API; a refresh repeats only the API
 * step. The service returns a pair whose first item is the section, or null on failure, and whose
 * second tells whether it changed. Every rebuild goes through LoadItems, which needs
 * _sectionArtists to be set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EventApp.Core.Lib;
using EventApp.Core.Lib.ViewModels;
using Newtonsoft.Json;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using EventApp.Core.Lib.Utils;
using System.Linq;

namespace EventApp.Core
{
	public class ArtistsViewModel : BaseViewModel
	{
		IFenvoLiaService _fenvoLiaService;
		ISQLiteService _sqliteService;

		SectionArtists _sectionArtists;

		public ArtistsViewModel()
			: base("Artists")
		{
			_sqliteService = Mvx.Resolve<ISQLiteService>(); 
			_fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();

			SearchQuery = "";

			SupportsRefresh = true;
		}

		/// <summary>
		/// A new command is created on each read; a tap logs an analytics event and opens the
		/// detail screen with the artist serialized under the "Artist" key that
		/// ArtistDetailViewModel reads.
		/// </summary>
		public MvxCommand<ArtistViewModel> ItemClickCommand
		{
			get
			{
				return new MvxCommand<ArtistViewModel>(HandleItemClickCommand);
			}
		}
		void HandleItemClickCommand(ArtistViewModel artistViewModel)
		{
			Mvx.Resolve<IAnalyticsService>().TrackEvent (
				"Item", 
				"Artist", 
				artistViewModel.EventArtist.Title, 
				0);
				
			var bundle = new MvxBundle ();
			bundle.Data.Add ("Artist", JsonConvert.SerializeObject (artistViewModel.EventArtist));
			ShowViewModel<ArtistDetailViewModel> (bundle);
		}

		public List<object> Items { get; set; }

		bool _needsToLoad = true;

		/// <summary>
		/// The flag is cleared before the first await, so a second call made while loading is under
		/// way returns at once instead of loading twice.
		/// </summary>
		public async Task LoadDataIfNeededAsync()
		{
			if (!_needsToLoad)
				return;
			_needsToLoad = false;

			await LoadDataFromCacheAsync ();
			await LoadDataFromApiAsync();
		}

		async Task LoadDataFromCacheAsync()
		{
			var sectionArtistResults = await _fenvoLiaService.GetSectionArtistsAsync (true);

			_sectionArtists = sectionArtistResults.Item1;

			if (sectionArtistResults.Item1 != null)
			{
				_sectionArtists = sectionArtistResults.Item1;
				await LoadItems ();
			}
		}

		async Task<RefreshResult> LoadDataFromApiAsync ()
		{
			var sectionArtistResults = await _fenvoLiaService.GetSectionArtistsAsync (false);

			if (sectionArtistResults.Item1 == null)
				return RefreshResult.UpdateFailed;

			if (sectionArtistResults.Item2)
				_sectionArtists = sectionArtistResults.Item1;

			// Items are rebuilt even when nothing changed, which re-reads the favorites table; if
			// neither cache nor API ever supplied a section, nothing is built.
			if (_sectionArtists != null)
				await LoadItems ();

			if (sectionArtistResults.Item2)
				return RefreshResult.UpdatedWithChanges;
			else
				return RefreshResult.UpdatedNoChanges;
		}

		public string SearchQuery { get; set; }
		public async Task LoadItems()
		{
			var favoriteArtists = await _sqliteService.QueryAsync<FavoriteArtist> ("Select * from FavoriteArtist");

			var items = new List<object> ();
			// Matching is a lowercase substring test, so the empty default SearchQuery keeps every
			// artist and "ROCK" matches "Rockband"; list entries get an empty location label,
			// unlike the detail screen.
			foreach (var artistItem in _sectionArtists.Items.Where (x => x.Title.ToLower().Contains (SearchQuery.ToLower())))
			{
				var artistViewModel = new ArtistViewModel (artistItem, "");
				artistViewModel.IsFavorite = favoriteArtists.Any (arg => arg.Id == artistItem.Id);
				items.Add(artistViewModel);
			}

			Items = items;
			RaisePropertyChanged (() => Items);
		}

		public async override Task<RefreshResult> RefreshAsync()
		{
			return await LoadDataFromApiAsync ();
		}
	}
}
