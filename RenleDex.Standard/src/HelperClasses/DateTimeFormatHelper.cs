using System;
using System.Globalization;
using Microsoft.JSInterop;

namespace RenleDex.Standard.HelperClasses
{
    public static class DateTimeFormatHelper
    {
        /// <summary>
        /// Reads back a server time that was turned into text, in the current culture or ISO 8601.
        /// A time with no zone is taken as UTC, and the result is UTC. The runtime is not needed
        /// off the browser.
        /// </summary>
        public static DateTime CorrectRequestedDateTimeFormat(string requestedDateTime, IJSRuntime runtime)
        {
            const DateTimeStyles styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            if (DateTime.TryParse(requestedDateTime, CultureInfo.CurrentCulture, styles, out DateTime parsed))
            {
                return parsed;
            }
            return DateTime.Parse(requestedDateTime, CultureInfo.InvariantCulture, styles);
        }
    }
}
