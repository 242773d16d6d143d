/*
 * Wraps an event's list of sections.
 */
namespace EventApp.Core
{
	public class EventConfiguration
	{
		public EventSection[] Sections { get; set; }
	}
}
