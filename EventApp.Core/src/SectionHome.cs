/*
 * Holds the home section's settings: banner and logo, an optional countdown target, a Twitter tag,
 * news items and a weather switch.
 */
using System;

namespace EventApp.Core
{
	public class SectionHome
	{
		public bool ShowBannerLogo { get; set; }

		public string BannerUri  { get; set; }

		public string LogoUri  { get; set; }

		public bool HasCountDown { get; set; }

		public DateTime CountDownTo { get; set; }

		public string TwitterTag  { get; set; }

		public EventNews[] News  { get; set; }

		public bool IsWeatherEnabled { get; set; }

	}
}
