/*
 * Holds a settable current Event, a LoadEvent call and read-only AppConfig; view models read
 * Event.DefaultLocale from it.
 */
namespace EventApp.Core
{
    public interface IEventService
    {
        void LoadEvent();
        Event Event { get; set; }

        AppConfig AppConfig { get; }
    }
}
