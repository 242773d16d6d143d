/*
 * View model for the program screen. It loads the section program through IFenvoLiaService, first
 * from cache and then from the API. It turns the program's items into ProgramItemViewModels,
 * filtered by SearchQuery and grouped by short start date. LoadDataIfNeededAsync runs both loads
 * once per instance, while RefreshAsync repeats only the API load. LoadItems builds a flat list
 * and the date groups, marks favorites from the SQLite FavoriteProgramItem table and raises
 * property changes so bound views update. Item clicks pass the clicked data as JSON in a bundle to
 * an artist or program detail view.
 */
using Acr.UserDialogs;
using EventApp.Core.Lib.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core
{
    public class ProgramViewModel
        : BaseViewModel
    {
        private IFenvoLiaService _fenvoLiaService;
        private ISQLiteService _sqliteService;
        private SectionProgram _sectionProgram;
        /// <summary>
        /// Cleared on the first LoadDataIfNeededAsync call, so every later call returns at once.
        /// </summary>
        private bool _needsToLoad = true;

        public ProgramViewModel()
            : base("Program")
        {
            _fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();
            _sqliteService = Mvx.Resolve<ISQLiteService>();
            // MvxColor takes red, green, blue and alpha: a dark grey that is fully opaque.
            ButtonBlockColor = new MvvmCross.Platform.UI.MvxColor(60, 60, 60, 255);
            SupportsRefresh = true;
            // Starting empty makes the LoadItems filter match every title, since any string
            // contains the empty string.
            SearchQuery = "";
        }

        public MvvmCross.Platform.UI.MvxColor ButtonBlockColor { get; set; }

        public bool IsBlockProgramVisible { get; set; }

        public MvxCommand<object> ItemClickCommand
        {
            get
            {
                // Each read of the property creates a new command instance.
                return new MvxCommand<object>(HandleItemClickCommand);
            }
        }

        private void HandleItemClickCommand(object parameter)
        {
            // Any other parameter type is ignored.
            if (parameter is ProgramItemViewModel)
            {
                var eventArtist = ((ProgramItemViewModel)parameter).EventProgramItem.Artist;
                // Items with an artist open the artist detail with the serialized artist. Items
                // without one open the program detail with the whole serialized item view model.
                if (eventArtist != null)
                {
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "Artist", ((ProgramItemViewModel)parameter).EventProgramItem.Title);
                    MvxBundle artist = new MvxBundle();
                    artist.Data.Add("Artist", JsonConvert.SerializeObject(((ProgramItemViewModel)parameter).EventProgramItem.Artist));
                    ShowViewModel<ArtistDetailViewModel>(artist);
                }
                else
                {
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "ProgramItem", ((ProgramItemViewModel)parameter).EventProgramItem.Title);
                    MvxBundle detailVm = new MvxBundle();
                    detailVm.Data.Add("ProgramItem", JsonConvert.SerializeObject(parameter));
                    ShowViewModel<ProgramDetailViewModel>(detailVm);
                }
            }
        }

        public MvxCommand GoToBlockProgramCommand
        {
            get
            {
                return new MvxCommand(HandleGoToBlockProgramCommand);
            }
        }

        private void HandleGoToBlockProgramCommand()
        {
            ShowViewModel<ProgramBlockViewModel>();
        }

        public List<object> Items { get; set; }

        public List<Grouping<string, object>> GroupedItems { get; set; }

        public async Task LoadDataIfNeededAsync()
        {
            if (!_needsToLoad)
                return;

            // Cleared before the awaits, so a second call made while loading is still running does
            // not start another load.
            _needsToLoad = false;

            // The cache load comes first so stored data can be shown before the network request
            // completes.
            await LoadDataFromCacheAsync();
            await LoadDataFromApiAsync();
        }

        private async Task LoadDataFromCacheAsync()
        {
            var sectionProgramResult = await _fenvoLiaService.GetSectionProgramAsync(onlyFromCache: true);
            // Set even when null; LoadItems only runs once a program is present.
            _sectionProgram = sectionProgramResult.Item1;
            if (sectionProgramResult.Item1 != null)
            {
                _sectionProgram = sectionProgramResult.Item1;
                IsBlockProgramVisible = _sectionProgram.IsBlockProgramVisible;
                await LoadItems();
            }
        }

        private async Task<RefreshResult> LoadDataFromApiAsync()
        {
            var sectionProgramResult = await _fenvoLiaService.GetSectionProgramAsync();
            // No program at all reports a failed update and leaves the current items untouched.
            if (sectionProgramResult.Item1 == null)
            {
                return RefreshResult.UpdateFailed;
            }

            // Only a true Item2 replaces the stored program; otherwise _sectionProgram keeps what
            // the cache load set, though the items are still rebuilt below.
            if (sectionProgramResult.Item2)
            {
                _sectionProgram = sectionProgramResult.Item1;
            }

            if (_sectionProgram != null)
            {
                IsBlockProgramVisible = _sectionProgram.IsBlockProgramVisible;
                await LoadItems();
            }

            return sectionProgramResult.Item2 ? RefreshResult.UpdatedWithChanges : RefreshResult.UpdatedNoChanges;
        }

        public string SearchQuery { get; set; }

        public async Task LoadItems()
        {
            var favoriteProgramItems = await _sqliteService.QueryAsync<FavoriteProgramItem>("Select * from FavoriteProgramItem");
            List<Grouping<string, object>> groupedItems = new List<Grouping<string, object>>();
            List<object> items = new List<object>();
            var currentKey = "";
            var currentItems = new List<object>();
            var locationText = TextSource.GetText("Location");
            // Case-insensitive match on the title or the location name; items without a location
            // can match only on the title.
            foreach (var programItem in _sectionProgram.Items.Where(x => x.Title.ToLower().Contains(SearchQuery.ToLower()) || (x.Location?.Name.ToLower().Contains(SearchQuery.ToLower()) ?? false)))
            {
                var programItemViewModel = new ProgramItemViewModel(programItem, locationText);
                programItemViewModel.TintColor = Event.Theme.PrimaryColor;
                // An item counts as a favorite when any stored favorite has the same Id.
                programItemViewModel.IsFavorite = favoriteProgramItems.Any(arg => arg.Id == programItem.Id);

                // A new group starts whenever the key differs from the previous item's key, so
                // grouping relies on the items already being in date order. For example, keys A,
                // A, B, A give three groups: A with two items, then B, then A.
                var newKey = programItemViewModel.ShortStartDate;
                if (newKey != currentKey)
                {
                    // The initial list is empty, so the first key change adds no group.
                    if (currentItems != null && currentItems.Any())
                    {
                        groupedItems.Add(new Grouping<string, object>(currentKey, currentItems));
                    }

                    currentKey = newKey;
                    currentItems = new List<object>() { programItemViewModel };
                }
                else
                {
                    currentItems.Add(programItemViewModel);
                }
                items.Add(programItemViewModel);
            }

            // Flushes the last group, which the loop never adds itself.
            if (currentItems != null && currentItems.Any())
            {
                groupedItems.Add(new Grouping<string, object>(currentKey, currentItems));
            }

            // Both lists are replaced whole and then announced, so views never see a partly built
            // list.
            GroupedItems = groupedItems;
            Items = items;
            RaisePropertyChanged(() => GroupedItems);
            RaisePropertyChanged(() => Items);
            RaisePropertyChanged(() => IsBlockProgramVisible);
        }

        public override async Task<RefreshResult> RefreshAsync()
        {
            return await LoadDataFromApiAsync();
        }
    }
}
