using System;
using System.Globalization;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Date texts in the event's language (Lang), made by one instance per language.
    /// </summary>
    public class DateTimeStandardFormatsHelper
    {
        private static DateTimeStandardFormatsHelper instance;
        private readonly CultureInfo culture;

        public static string Lang { get; set; }

        public static DateTimeStandardFormatsHelper Instance => instance ?? (instance = new DateTimeStandardFormatsHelper(Lang));

        private DateTimeStandardFormatsHelper(string lang)
        {
            try
            {
                culture = string.IsNullOrEmpty(lang) ? CultureInfo.CurrentCulture : new CultureInfo(lang);
            }
            catch (CultureNotFoundException)
            {
                culture = CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Drops the instance, so the next one takes the language set after.
        /// </summary>
        public static void Dispose()
        {
            instance = null;
        }

        /// <summary>
        /// "5 March 2025" for one day, else "5 March 2025 - 7 March 2025".
        /// </summary>
        public string GetEventDetailDateTime(DateTime startDate, DateTime endDate)
        {
            string start = startDate.ToString("d MMMM yyyy", culture);
            return startDate.Date == endDate.Date ? start : start + " - " + endDate.ToString("d MMMM yyyy", culture);
        }

        /// <summary>
        /// The local date and time of a publish time (UTC), in the 24 or 12 hour clock.
        /// </summary>
        public string GetPublishDateTimeInDialog(bool is24HourFormat, DateTime publishedUtc)
        {
            DateTime local = DateTime.SpecifyKind(publishedUtc, DateTimeKind.Utc).ToLocalTime();
            return local.ToString(is24HourFormat ? "d MMM yyyy, HH:mm" : "d MMM yyyy, h:mm tt", culture);
        }
    }
}
