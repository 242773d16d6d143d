/*
 * Builds the info screen's grouped list from the info section, loading the cached copy and then
 * the API on first show, and only the API on refresh. The service returns the section, or null on
 * failure, plus a changed flag. LoadItemsAsync turns _sectionInfo into uppercase-titled groups and
 * always appends a final about group, so a built list is never empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EventApp.Core.Lib;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;


namespace EventApp.Core
{
	public class InfoViewModel : BaseViewModel
	{
		IFenvoLiaService _fenvoLiaService;

		public SectionInfo _sectionInfo;

		List<Grouping<string, object>> _items;

		public InfoViewModel()
			: base("Info")
		{
			_fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();

			SupportsRefresh = true;
		}

		/// <summary>
		/// Cleared before the first await so overlapping calls load only once.
		/// </summary>
		bool _needsToLoad = true;
		public async Task LoadDataIfNeeded()
		{
			if (!_needsToLoad)
				return;
			_needsToLoad = false;

			await LoadDataFromCacheAsync ();
			await LoadDataFromApiAsync();
		}

		async Task LoadDataFromCacheAsync()
		{
			var sectionInfoResults = await _fenvoLiaService.GetSectionInfoAsync (true);

			_sectionInfo = sectionInfoResults.Item1;

			if (_sectionInfo != null)
			{
				await LoadItemsAsync ();
			}
		}

		async Task<RefreshResult> LoadDataFromApiAsync ()
		{
			var sectionInfoResults = await _fenvoLiaService.GetSectionInfoAsync (false);

			if (sectionInfoResults.Item1 == null)
			{
				// With nothing cached either, the list still gets the about group.
				if (Items == null)
					await LoadItemsAsync ();
				return RefreshResult.UpdateFailed;
			}

			// When the server reports no change, the list built from the cache is kept as is.
			if (sectionInfoResults.Item2)
			{
				_sectionInfo = sectionInfoResults.Item1;
				await LoadItemsAsync ();
			}

			if (sectionInfoResults.Item2)
				return RefreshResult.UpdatedWithChanges;
			else
				return RefreshResult.UpdatedNoChanges;
		}

		/// <summary>
		/// Groups are built on a worker thread, and Items is assigned only after that work
		/// finishes, so the view is notified once with the complete list.
		/// </summary>
		async Task LoadItemsAsync()
		{
			var result = new List<Grouping<string, object>>();

			await Task.Run(() => 
				{
					if (_sectionInfo != null)
					{
						foreach (var sectionInfoItemGroup in _sectionInfo.Items)
						{
							List<InfoItem> infoItems = new List<InfoItem>();
							foreach (var sectionInfoItem in sectionInfoItemGroup.Items)
							{
								infoItems.Add(new InfoItem(){
									Title = sectionInfoItem.Title,
									Content = sectionInfoItem.Content
								});
							}
							result.Add(new Grouping<string, object>(sectionInfoItemGroup.Title.ToUpper(), infoItems));
						}
					}

					// The about group is added whether or not a section exists; its two entries
					// open AppInfoViewModel and DeveloperViewModel rather than the generic detail
					// screen.
					result.Add(new Grouping<string, object>(
						TextSource.GetText("AboutThisApp").ToUpper(),
						new List<InfoItem>(){
							new InfoItem(){
								Title = TextSource.GetText("General"),
								CustomViewModelType = typeof(AppInfoViewModel)
							},
							new InfoItem(){
								Title = TextSource.GetText("Developer"),
								CustomViewModelType = typeof(DeveloperViewModel)
							}
						}
					));
				});

			Items = result;
		}

		public List<Grouping<string, object>> Items
		{
			get
			{
				return _items;
			}
			set
			{
				_items = value;
				RaisePropertyChanged(() => Items);
			}
		}

		public async override Task<RefreshResult> RefreshAsync()
		{
			return await LoadDataFromApiAsync ();
		}
	}
}
