/*
 * Holds app-wide settings: demo mode, event code, analytics id, push flag.
 */
namespace EventApp.Core
{
	public class AppConfig
	{
		public bool IsDemo { get; set; }

		public string EventCode { get; set; }

		public string GoogleAnalyticsId { get; set; }

		public bool PushEnabled { get; set; }
	}
}
