/*
 * Receives a WeatherForecast as JSON in its navigation bundle and builds grouped list sections
 * from it. The sections are current conditions, up to 24 hourly entries, one forecast entry per
 * day other than today, and a final untitled group holding one DummyDarkSky. The build runs on a
 * background task, and because setting Items raises a property change, bound views update when it
 * finishes.
 */
using EventApp.Core.Lib.Models;
using EventApp.Core.Lib.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.Views
{
    public class WeatherViewModel : BaseViewModel
    {
        private List<Grouping<string, object>> _items;
        private WeatherForecast _weatherForecast;

        public WeatherViewModel()
            : base("Weather")
        {
        }

        /// <summary>
        /// Assigning the property raises the change notification.
        /// </summary>
        public List<Grouping<string, object>> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        protected override void InitFromBundle(MvvmCross.Core.ViewModels.IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            if (parameters != null
                && parameters.Data != null
                && parameters.Data.ContainsKey("WeatherForecast"))
            {
                _weatherForecast = JsonConvert.DeserializeObject<WeatherForecast>(parameters.Data["WeatherForecast"]);
                // When the JSON deserializes to null, Items stays unset and no sections are built.
                if (_weatherForecast == null)
                {
                    return;
                }

                // Started without awaiting and with an empty continuation, so InitFromBundle
                // returns before the items exist.
                LoadItems().ContinueWith(tr =>
                {
                });
            }
        }

        private async Task LoadItems()
        {
            // Runs on a thread-pool thread, so Items is assigned, and its change is raised, from
            // that thread.
            await Task.Run(() =>
            {
                var items = new List<Grouping<string, object>>();
                if (_weatherForecast.Current != null)
                {
                    items.Add(new Grouping<string, object>(TextSource.GetText("Now"), new List<WeatherCurrentItem>() { _weatherForecast.Current.Currently }));
                }

                if (_weatherForecast.Current != null)
                {
                    if (_weatherForecast?.Current.Hourly != null && _weatherForecast.Current.Hourly.Any())
                    {
                        // Caps the hourly section at the first 24 entries.
                        items.Add(new Grouping<string, object>(TextSource.GetText("Hourly"), _weatherForecast.Current.Hourly.Take(24)));
                    }
                }

                if (_weatherForecast.Forecast != null && _weatherForecast.Forecast.Any())
                {
                    // Drops entries whose day of year matches today's, then keeps only the first
                    // entry for each remaining day. For example, two entries for tomorrow at 09:00
                    // and 15:00 leave only whichever comes first in the list.
                    var dailyItems = _weatherForecast.Forecast.Where(x => x.DateTime.DayOfYear != DateTime.Now.DayOfYear)
                                        .GroupBy(x => x.DateTime.DayOfYear)
                                        .Select(y => y.First());
                    if (dailyItems.Any())
                    {
                        items.Add(new Grouping<string, object>(TextSource.GetText("Forecast"), dailyItems));
                    }
                }

                // Added even when no other section was built.
                items.Add(new Grouping<string, object>("", new List<DummyDarkSky>() { new DummyDarkSky() }));
                Items = items;
            });
        }
    }
}
