/*
 * Carries the home banner and logo addresses and exposes the shared no-image constant as
 * DefaultImage.
 */
using EventApp.Core.Lib.Utils;

namespace EventApp.Core
{
	public class HomeHeader
	{
		public string BannerUri { get; set; }

		public string LogoUri { get; set; }

        public bool ShowBannerLogo { get; set; }

		public string DefaultImage { get { return Constants.NoImage; } }
	}
}
