using System;
using System.Collections.Generic;
using System.Linq;
using RenleDex.Standard.Interface;

namespace RenleDex.Standard.HelperClasses
{
    public static class ExtensionHelper
    {
        /// <summary>
        /// Not null, empty or white space.
        /// </summary>
        public static bool IsValidString(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        public static void PrintWithDetails(this Exception exception)
        {
            Console.WriteLine($"Exception: {exception}");
        }

        /// <summary>
        /// The items whose comma-separated groups share one with the given groups; the empty group
        /// is everyone's, so items without groups are kept for every participant.
        /// </summary>
        public static List<T> FilterListForParticipantGroups<T>(this List<T> items, string groups) where T : FilterGroups
        {
            var userGroups = (groups ?? string.Empty).Split(',').Append(string.Empty).ToList();
            return items.Where(x => (x.ParticipantstringGroups ?? string.Empty).Split(',').Intersect(userGroups).Any()).ToList();
        }
    }
}
