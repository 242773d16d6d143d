/*
 * Common base for the app's view models: it tracks a view on start, exposes the shared event, and
 * looks up texts keyed by the concrete view model's type name.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Localization;

namespace EventApp.Core
{
    public class BaseViewModel : MvxViewModel
    {
        private string _title;
        public string AnalyticsViewName { get; private set; }
        public bool SupportsRefresh { get; set; }

        public BaseViewModel(string analyticsViewName)
        {
            AnalyticsViewName = analyticsViewName;
        }

        public virtual System.Threading.Tasks.Task<RefreshResult> RefreshAsync()
        {
            return System.Threading.Tasks.Task.FromResult(RefreshResult.UpdatedNoChanges);
        }

        public virtual void OnStart()
        {
            // An empty name, as MainViewModel passes, turns off view tracking.
            if (string.IsNullOrEmpty(AnalyticsViewName))
            {
                return;
            }
            Mvx.Resolve<IAnalyticsService>().TrackView(AnalyticsViewName);
        }

        public virtual void OnStop()
        {
        }

        public IMvxLanguageBinder TextSource
        {
            // A new binder is made on each read, and texts are scoped by the runtime type name, so
            // each subclass gets its own Title.
            get { return new MvxLanguageBinder("EventApp", GetType().Name); }
        }

        public Event Event
        {
            get { return Mvx.Resolve<IEventService>().Event; }
        }

        public string Title
        {
            get
            {
                // The looked-up title is cached; if the lookup returns empty, it is tried again on
                // the next read.
                if (!string.IsNullOrEmpty(_title))
                {
                    return _title;
                }
                _title = TextSource.GetText("Title");
                return _title;
            }
            set
            {
                _title = value;
            }
        }
    }
}
