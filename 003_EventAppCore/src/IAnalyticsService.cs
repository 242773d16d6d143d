namespace EventApp.Core
{
    public interface IAnalyticsService
    {
        /// <summary>
        /// The view models always pass 0 as the value.
        /// </summary>
        void TrackEvent(string category, string action, string label, int value);
        void TrackView(string viewName);
    }
}
