using System;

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
    }
}
