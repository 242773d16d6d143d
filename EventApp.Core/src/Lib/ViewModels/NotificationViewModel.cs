/*
 * Wraps one EventNotification. A click logs its ShortMessage to analytics and then shows the full
 * Message in a UserDialogs alert.
 */
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace EventApp.Core.Lib.ViewModels
{
    public class NotificationViewModel : MvxViewModel
    {
        public EventNotification EventNotification { get; set; }
        public MvxCommand ClickCommand { get; set; }

        public NotificationViewModel(EventNotification notification)
        {
            EventNotification = notification;
            ClickCommand = new MvxCommand(HandleClickCommand);
        }

        public string FormattedDateTime
        {
            // Fixed day-month-year pattern with 24-hour time and seconds.
            get { return EventNotification.DateTime.ToString("dd-MM-yyyy HH:mm:ss"); }
        }

        void HandleClickCommand()
        {
            Mvx.Resolve<IAnalyticsService>().TrackEvent("Notification", "ShowNotification", EventNotification.ShortMessage, 0);
            UserDialogs.Instance.Alert(EventNotification.Message);
        }
    }
}
