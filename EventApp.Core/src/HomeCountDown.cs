/*
 * Holds a home-screen countdown; each Update call recomputes the remaining time against the local
 * clock and notifies the view.
 */
using System;

using MvvmCross.Platform.UI;
using MvvmCross.Core.ViewModels;

namespace EventApp.Core
{
	public class HomeCountDown : MvxViewModel
	{
		public string CountDownFormat { get; set; }
		public string Title { get; set; }

		public string CountDownText { get; set; }

		public DateTime CountDownTo { get; set; }

		public MvxColor BackgroundColor { get; set; }

		/// <summary>
		/// The format receives days, hours, and zero-padded minutes and seconds: 1 day 3 h 5 min 7
		/// s left gives 1, 3, "05", "07"; past the target the parts turn negative.
		/// </summary>
		public void Update()
		{
			var timeSpan = CountDownTo - DateTime.Now;
			CountDownText = string.Format (CountDownFormat, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes.ToString().PadLeft(2,'0'), timeSpan.Seconds.ToString().PadLeft(2,'0'));
			RaisePropertyChanged (() => CountDownText);
		}
	}
}
