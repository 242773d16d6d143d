/*
 * Presents one EventProgramItem for binding: a short time text, a longer date-and-description
 * text, a long-date heading and a favorite toggle. LocationText is the label placed before the
 * location name, supplied by the creator. The date-based properties use the current Event's
 * DefaultLocale, so that event must be loaded before they are read.
 */
using System;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;

namespace EventApp.Core.Lib.ViewModels
{
    public class ProgramItemViewModel : MvxViewModel
    {
        public EventProgramItem EventProgramItem { get; set; }

        public string LocationText { get; set; }

        [JsonIgnore]
        public MvxColor TintColor { get; set; }

        public ProgramItemViewModel(EventProgramItem item, string locationText)
        {
            EventProgramItem = item;
            LocationText = locationText;
            FavoriteCommand = new MvxCommand(HandleFavoriteCommand);
        }

        /// <summary>
        /// Compact text: the time or time range, plus a location line only when a Location is set.
        /// </summary>
        public string DetailText
        {
            get
            {
                var detailText = "";
                detailText += FormattedTime;

                if (EventProgramItem.Location != null)
                {
                    detailText += Environment.NewLine + LocationText + ": " + EventProgramItem.Location.Name;
                }

                return detailText;
            }
        }

        /// <summary>
        /// Long text: the localized date and time range, an optional location line, then the
        /// description after a blank line, added only when it is non-empty.
        /// </summary>
        public string DetailTextWithDescription
        {
            get
            {
                var detailText = "";
                detailText += LocalTime;

                if (EventProgramItem.Location != null)
                {
                    detailText += Environment.NewLine + LocationText + ": " + EventProgramItem.Location.Name;
                }

                if (!string.IsNullOrEmpty(EventProgramItem.Description))
                {
                    detailText += Environment.NewLine + Environment.NewLine + EventProgramItem.Description;
                }
                return detailText;
            }
        }

        public string LocalTime
        {
            get
            {
                var culture = new System.Globalization.CultureInfo(Mvx.Resolve<IEventService>().Event.DefaultLocale);
                System.Globalization.DateTimeFormatInfo info = culture.DateTimeFormat;
                return $"{EventProgramItem.Start.ToString(info.LongDatePattern, culture)}{Environment.NewLine}{EventProgramItem.Start.ToString("HH:mm")} - {EventProgramItem.End.ToString("HH:mm")}";
            }
        }

        public string ShortStartDate
        {
            get
            {
                var culture = new System.Globalization.CultureInfo(Mvx.Resolve<IEventService>().Event.DefaultLocale);
                System.Globalization.DateTimeFormatInfo info = culture.DateTimeFormat;
                // Gives the long date pattern, not a short one, upper-cased in the event's
                // culture.
                return EventProgramItem.Start.ToString(info.LongDatePattern, culture).ToUpper();
            }
        }

        public string FormattedTime
        {
            get
            {
                // An item whose Start equals End shows a single time such as "20:00"; otherwise it
                // shows a range such as "20:00 - 22:30".
                if (EventProgramItem.Start == EventProgramItem.End)
                {
                    return EventProgramItem.Start.ToString("HH:mm");
                }
                else
                {
                    return EventProgramItem.Start.ToString("HH:mm") + " - " + EventProgramItem.End.ToString("HH:mm");
                }
            }
        }

        public bool IsFavorite { get; set; }

        [JsonIgnore]
        public MvxCommand FavoriteCommand { get; set; }

        void HandleFavoriteCommand()
        {
            IsFavorite = !IsFavorite;
            RaisePropertyChanged(() => IsFavorite);
            // The returned task is not awaited, so IsFavorite already shows the new value whatever
            // the call's outcome.
            Mvx.Resolve<IFenvoLiaService>().MarkFavoriteProgramItem(IsFavorite, EventProgramItem);
        }
    }
}
