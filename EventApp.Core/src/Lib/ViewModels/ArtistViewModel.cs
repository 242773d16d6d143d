/*
 * Presents one EventArtist for binding. DetailText stacks the linked program slot's date and
 * times, its location line and the artist description. FavoriteCommand flips IsFavorite and
 * reports the new state to IFenvoLiaService. The location label comes from the creator and is not
 * looked up here.
 */
using System;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using MvvmCross.Platform;

namespace EventApp.Core.Lib.ViewModels
{
    public class ArtistViewModel : MvxViewModel
    {
        public EventArtist EventArtist { get; set; }

        private string _locationText;

        public ArtistViewModel(EventArtist item, string locationText)
        {
            EventArtist = item;
            _locationText = locationText;
            FavoriteCommand = new MvxCommand(HandleFavoriteCommand);
        }

        public string DetailText
        {
            get
            {
                string detailText = "";

                // An artist without a program item shows only the description. LocalTime is read
                // only inside this branch because it dereferences ProgramItem.
                if (EventArtist.ProgramItem != null)
                {
                    detailText += LocalTime + Environment.NewLine;


                    if (EventArtist.ProgramItem.Location != null)
                    {
                        detailText += _locationText + ": " + EventArtist.ProgramItem.Location.Name + Environment.NewLine;
                    }


                    detailText += Environment.NewLine;
                }

                detailText += EventArtist.Description;
                return detailText;
            }
        }

        public string LocalTime
        {
            get
            {
                // The date uses the event's DefaultLocale long-date pattern, while the HH:mm times
                // are formatted without that culture. A 20:00–21:30 slot ends with "20:00 - 21:30"
                // on the second line. The current Event must be loaded first.
                var culture = new System.Globalization.CultureInfo(Mvx.Resolve<IEventService>().Event.DefaultLocale);
                System.Globalization.DateTimeFormatInfo info = culture.DateTimeFormat;
                return $"{EventArtist.ProgramItem.Start.ToString(info.LongDatePattern, culture)}{Environment.NewLine}{EventArtist.ProgramItem.Start.ToString("HH:mm")} - {EventArtist.ProgramItem.End.ToString("HH:mm")}";
            }
        }

        public bool IsFavorite { get; set; }

        [JsonIgnore]
        public MvxCommand FavoriteCommand { get; set; }

        void HandleFavoriteCommand()
        {
            IsFavorite = !IsFavorite;
            RaisePropertyChanged(() => IsFavorite);

            // The returned task is not awaited, so the toggle shows at once whatever the call's
            // outcome.
            Mvx.Resolve<IFenvoLiaService>().MarkFavoriteArtist(IsFavorite, EventArtist);
        }
    }
}
