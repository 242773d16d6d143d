/*
 * Plain data types for weather reports, with display strings computed from their raw values. A
 * WeatherForecast holds daily items and a WeatherCurrent, which pairs the current conditions with
 * hourly entries. The Formatted properties round numbers with Math.Round, which rounds halves to
 * the nearest even value, and FormattedDay also reads the event's locale from the service
 * container.
 */
using MvvmCross.Platform;
using Newtonsoft.Json;
using System;

namespace EventApp.Core
{
    public class WeatherForecast
    {
        public WeatherReportType WeatherType { get; set; }

        public WeatherDailyItem[] Forecast { get; set; }

        public WeatherCurrent Current { get; set; }
    }

    public class WeatherCurrent
    {
        public WeatherHourly[] Hourly { get; set; }

        public WeatherCurrentItem Currently { get; set; }
    }

    [JsonObject]
    public class WeatherCurrentItem
    {
        public double PrecipProbability { get; set; }

        public double WindSpeed { get; set; }

        public int Time { get; set; }

        public double Temperature { get; set; }

        public DateTime DateTime { get; set; }

        public WeatherType WeatherType { get; set; }

        /// <summary>
        /// SummaryText is used as the format string, with {0} as the rounded precipitation
        /// probability and {1} as the rounded wind speed. For example, "Rain {0}, wind {1}" with
        /// 42.5 and 3.2 gives "Rain 42, wind 3". JsonIgnore leaves the computed value out of JSON.
        /// </summary>
        [JsonIgnore]
        public string FormattedSummary { get { return string.Format(SummaryText, Math.Round(PrecipProbability), Math.Round(WindSpeed)); } }

        public string ActualText { get; set; }

        /// <summary>
        /// For "Sunny" and 18.5 this gives "Sunny | 18 ℃ ", because the half rounds to even.
        /// </summary>
        public string FormattedActual { get { return ActualText + " | " + Math.Round(Temperature) + " ℃ "; } }

        public string SummaryText { get; set; }
    }

    [JsonObject]
    public class WeatherHourly
    {
        public int Time { get; set; }

        public double Temperature { get; set; }

        public DateTime DateTime { get; set; }

        public string Summary { get; set; }

        public WeatherType WeatherType { get; set; }

        /// <summary>
        /// Minutes are dropped. For 14:40 and 21.6 this gives "14:00 | 22 ℃ ".
        /// </summary>
        public string FormattedTemp { get { return DateTime.ToString("HH") + ":00 | " + Math.Round(Temperature) + " ℃ "; } }
    }

    public class WeatherDaily
    {
        /// <summary>
        /// The explicit name maps the lower-case "data" key. Json.NET matches the other properties'
        /// names without regard to case.
        /// </summary>
        [JsonProperty("data")]
        public WeatherDailyItem[] Data { get; set; }
    }

    public class WeatherDailyItem
    {
        public int Time { get; set; }
        public double TemperatureMax { get; set; }
        public double TemperatureMin { get; set; }
        public DateTime DateTime { get; set; }
        public WeatherType WeatherType { get; set; }

        /// <summary>
        /// The minimum has no unit. For 24.6 and 13.2 this gives "Max: 25 ℃  | Min: 13".
        /// </summary>
        public string FormatedTemp => "Max: " + Math.Round(TemperatureMax) + " ℃  | Min: " + Math.Round(TemperatureMin);

        public string FormattedDay
        {
            get
            {
                // Day names use the event's default locale, resolved on every read. The first
                // letter is upper-cased because some cultures return lower-case day names.
                var defaultLocale = Mvx.Resolve<IEventService>().Event.DefaultLocale;
                // An unknown locale name makes this constructor throw CultureNotFoundException.
                var cultureInfo = new System.Globalization.CultureInfo(defaultLocale);
                System.Globalization.DateTimeFormatInfo dtfi = cultureInfo.DateTimeFormat;
                // For a Monday in "nb-NO" this gives "mandag", which the next line turns into
                // "Mandag".
                var dayName = DateTime.ToString("dddd", dtfi);
                return dayName[0].ToString().ToUpper() + dayName.Substring(1, dayName.Length - 1);
            }
        }
    }
}
