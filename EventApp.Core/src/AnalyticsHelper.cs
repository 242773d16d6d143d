/*
 * Supplies the Google Analytics tracking ID. Each read resolves the event service and calls
 * LoadEvent on it. It returns a fixed ID in demo mode, otherwise the configured ID, and an empty
 * string when the resolved service is null.
 */
using MvvmCross.Platform;

namespace EventApp.Core
{
    public static class AnalyticsHelper
    {
        public static string GoogleanalyticsId
        {
            get
            {
                IEventService eventService = Mvx.Resolve<IEventService>();

                if (eventService == null)
                    return "";
                
                eventService.LoadEvent();

                var code = "";
                if(eventService.AppConfig.IsDemo)
                {
                    code = "UA-XXXXXXXX-X";
                }
                else
                {
                    code = eventService.AppConfig.GoogleAnalyticsId;
                }

                return code;
            }
        }
    }
}
