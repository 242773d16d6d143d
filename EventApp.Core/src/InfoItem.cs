/*
 * An info list entry that, when tapped, logs an analytics event and opens a screen with itself
 * serialized under "InfoItem". A set CustomViewModelType picks that screen instead of
 * InfoDetailViewModel; being JSON-ignored, neither it nor the command travels in the bundle.
 */
using System;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace EventApp.Core
{
	public class InfoItem : MvxViewModel
	{
		public string Title { get; set; }
		public string Content { get; set; }

		[JsonIgnore]
		public Type CustomViewModelType { get; set; }

		[JsonIgnore]
		public MvxCommand ClickCommand
		{
			get
			{
				return new MvxCommand (HandleClickCommand);
			}
		}

		void HandleClickCommand()
		{
			Mvx.Resolve<IAnalyticsService>().TrackEvent (
				"Item", 
				"Info", 
				Title, 
				0);

			var bundle = new MvxBundle();
			bundle.Data.Add ("InfoItem", JsonConvert.SerializeObject(this));
			if (CustomViewModelType != null)
			{
				ShowViewModel (CustomViewModelType, "", bundle);
				return;
			}
			ShowViewModel<InfoDetailViewModel>(bundle);
		}
	}
}
