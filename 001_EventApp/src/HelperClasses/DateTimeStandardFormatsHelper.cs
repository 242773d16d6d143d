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
        /// The publishing time of a dialogue in local time: "5 March 2025 14:30", or with a 12-hour clock
        /// "5 March 2025 2:30 PM".
        /// </summary>
        public string GetPublishDateTimeInDialog(bool is24HourFormat, DateTime publishedUtc)
        {
            return publishedUtc.ToLocalTime().ToString(is24HourFormat ? "d MMMM yyyy HH:mm" : "d MMMM yyyy h:mm tt", culture);
        }
    }
}
