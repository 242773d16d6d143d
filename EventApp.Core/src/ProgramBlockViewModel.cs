/*
 * Lays out the event program one day at a time as a grid of locations by hourly time blocks.
 * LoadAsync fetches the section program, splits it into days with LoadDays, buckets items per day
 * with LoadPrograms, then calls LoadProgramForDay, which can be called again to switch days. Each
 * item's Tag is its position within its day, and HandleBlockClick uses it with SelectedDay to find
 * the tapped item.
 */
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using EventApp.Core.Lib.ViewModels;
using System.Globalization;

namespace EventApp.Core
{
	public class ProgramBlockViewModel : BaseViewModel
	{
		private IFenvoLiaService _fenvoLiaService;
		private bool _isLoading = false;
		public ProgramBlockViewModel() : base("ProgramBlock")
		{
			_fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();
		}

		/// <summary>
		/// Returns false and changes nothing when the program or its Items are null or empty. The
		/// current day index is kept if it still fits the new Days list, otherwise day 0 is shown.
		/// </summary>
		public async Task<bool> LoadAsync()
		{
			var result = await _fenvoLiaService.GetSectionProgramAsync(true);
			var sectionProgram = result.Item1;
			if (sectionProgram == null) return false;
			if (sectionProgram.Items == null) return false;
			if (!sectionProgram.Items.Any()) return false;
			await Task.Run(() =>
			{
				LoadDays(sectionProgram);
				LoadPrograms(sectionProgram);
				LoadProgramForDay(SelectedDay < Days.Count ? SelectedDay : 0);
				RaisePropertyChanged(() => HasMultipleDays);
			});
			return true;
		}

		private List<EventProgramItem>[] ProgramPerDay { get; set; }

		public List<DateTime> Days { get; set; }

		public int SelectedDay { get; set; } // contains the index of the selected day

		public bool HasMultipleDays
		{
			get { return Days != null && Days.Count > 1; }
		}

		/// <summary>
		/// Groups items by day and month of Start and keeps one date per group, time cut off.
		/// Groups follow first appearance: starts 10 June 20:00, 11 June 01:00, 10 June 22:00 give
		/// Days [10 June, 11 June].
		/// </summary>
		void LoadDays(SectionProgram sectionProgram)
		{
			var groupedEntries = from p in sectionProgram.Items
			                     group p by new {day = p.Start.Day, month = p.Start.Month} into mygroup
			                     select mygroup.FirstOrDefault().Start;
			
			Days = new List<DateTime>();
			foreach (var d in groupedEntries)
			{
				Days.Add(new DateTime(d.Year, d.Month, d.Day));
			}
		}
		/// <summary>
		/// Must run after LoadDays, since there is one slot per entry in Days. Each slot holds
		/// items with Start in [day, day + 1), and each Tag is the item's index there, so tags
		/// restart at 0 per day.
		/// </summary>
		void LoadPrograms(SectionProgram sectionProgram)
		{
			ProgramPerDay = new List<EventProgramItem>[Days.Count];
			var index = 0;
			foreach (var day in Days)
			{
				// select all elements in a day
				ProgramPerDay[index] = (from x in sectionProgram.Items
												  where x.Start >= day && x.Start < day.AddDays(1)
												  select x).ToList<EventProgramItem>();
				// update the tags for later recognition
				var tag = 0;
				foreach (var item in ProgramPerDay[index])
				{
					item.Tag = tag;
					tag++;
				}
				// we're done with this day, do the same thing for the next day
				index++;
			}
		}

		public List<EventProgramLocation> Locations { get; private set; }
		public List<int> TimeBlocks { get; private set; }
		public List<EventProgramItem>[] ProgramItems { get; private set; }


		/// <summary>
		/// Expects ProgramPerDay to be filled and day to index into Days. A call made while another
		/// is running returns at once.
		/// </summary>
		public void LoadProgramForDay(int day)
		{
			if (_isLoading)
				return;

			_isLoading = true;

			SelectedDay = day;

			var currentDay = Days[day];
			var locationNames = new List<string>();
			Locations = new List<EventProgramLocation>();
			foreach (var item in ProgramPerDay[day])
			{
				var locationName = "";
				if (item.Location != null)
					locationName = item.Location.Name;

				// Locations are deduplicated by name; items without a Location share one
				// empty-named placeholder.
				if (!locationNames.Contains(locationName))
				{
					locationNames.Add(locationName);
					// there is no object for null locations, create one
					if (item.Location != null)
					{
						Locations.Add(item.Location);
					}
					else
					{
						Locations.Add(new EventProgramLocation { Name = "" });
					}
				}
			}

			// The empty-named placeholder sorts first, and ProgramItems[i] holds the items of
			// Locations[i], keeping both aligned by index.
			Locations = Locations.OrderBy(x => x.Name).ToList();

			ProgramItems = new List<EventProgramItem>[Locations.Count];

			var minHour = 23;
			var maxHour = 0;
			DateTime maxDate = new DateTime(2000, 1, 1);
			var index = 0;
			foreach (var location in Locations)
			{
				List<EventProgramItem> locationItems;
				if (location.Name == "") {
					locationItems =  ProgramPerDay[SelectedDay].Where(x => x.Location == null).ToList<EventProgramItem>();
				} else {
					locationItems =  ProgramPerDay[SelectedDay].Where(x => x.Location != null && x.Location.Name == location.Name).ToList<EventProgramItem>();
				}

				ProgramItems[index] = locationItems;
				foreach (var spot in locationItems)
				{
					if (spot.Start.Hour < minHour)
						minHour = spot.Start.Hour;

					var hour = 0;
					// An end on a later day counts past midnight: ending 01:30 the next day gives
					// hour 25.
					if (spot.End.Day == currentDay.Day) {
						hour = spot.End.Hour;
					} else {
						hour = spot.End.Hour + 24;
					}

					if (maxHour < hour)
						maxHour = hour;

					if (spot.End > maxDate)
						maxDate = spot.End;
				}

				index++;
			}

			// Rounds up when the latest End is not on the full hour, so an end at 01:30 next day
			// makes maxHour 26.
			if (maxDate.Minute > 0) {
				maxHour++;
			}
			// Hours past midnight wrap, so minHour 20 and maxHour 26 give blocks 20, 21, 22, 23,
			// 0, 1, 2.
			TimeBlocks = new List<int>();
			for (var i = minHour; i <= maxHour; i++)
			{
				if (i < 24)
				{
					TimeBlocks.Add(i);
				}
				else
				{
					TimeBlocks.Add(i - 24);
				}
			}

			_isLoading = false;
		}

		/// <summary>
		/// The tag is looked up only within the selected day, matching the per-day numbering; an
		/// unknown tag does nothing. Items with an Artist open the artist detail, others the
		/// program detail.
		/// </summary>
		public void HandleBlockClick(int tag)
		{
			var item = ProgramPerDay[SelectedDay].FirstOrDefault(x => x.Tag == tag);
			if (item == null)
				return;

			var programItem = new ProgramItemViewModel(item, TextSource.GetText("Location"));

			if (programItem.EventProgramItem.Artist != null)
			{
				Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "Artist", programItem.EventProgramItem.Artist.Title);

				var artistBundle = new MvxBundle();
				artistBundle.Data.Add("Artist", JsonConvert.SerializeObject(programItem.EventProgramItem.Artist));
				ShowViewModel<ArtistDetailViewModel>(artistBundle);
				return;
			}

			Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "ProgramItem", programItem.EventProgramItem.Title);

			var bundle = new MvxBundle();
			bundle.Data.Add("ProgramItem", JsonConvert.SerializeObject(programItem));
			ShowViewModel<ProgramDetailViewModel>(bundle);
		}

		/// <summary>
		/// Returns the full weekday name in the event's default locale, upper-cased.
		/// </summary>
		public string FormatDateForDisplay(DateTime dateTime)
		{
			var locale = new CultureInfo(Mvx.Resolve<IEventService>().Event.DefaultLocale);
			return dateTime.ToString("dddd", locale).ToUpper();
		}
	}
}
