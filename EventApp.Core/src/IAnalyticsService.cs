namespace EventApp.Core
{
    public interface IAnalyticsService
    {
        /// <summary>
        /// Callers pass 0 as the value or leave it out.
        /// </summary>
        void TrackEvent(string category, string action, string label, int value = 0);
        void TrackView(string viewName);
    }
}
