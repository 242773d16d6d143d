/*
 * Describes a loaded event: code, title, locale, theme, organizer contact, sections, and the
 * lowest app version LoadEventViewModel lets open it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventApp.Core
{
	public class Event
	{
		public int MinAppVersion { get; set; }
		public string EventCode { get; set; }
		public string Title { get; set; }
		public string DefaultLocale{ get; set; }
		public Theme Theme { get; set; }
		public string OrganizerName { get; set; }
		public string ContactEmail{ get; set; }
		public EventSection[] EventSections { get; set; }
	}
}
