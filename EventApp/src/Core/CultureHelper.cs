/*
 * Maps a two-letter language code to a specific CultureInfo, falling back to en-US, and exposes
 * the device's UI culture and its country code.
 */
using System;
using System.Globalization;

namespace EventApp.Core
{
    public class CultureHelper
    {
        /// <summary>
        /// This is read once, when the class is first used, so later changes to the device language
        /// are not picked up.
        /// </summary>
        public static readonly CultureInfo DeviceCulture = CultureInfo.InstalledUICulture;
        public static string CountryCode
        {
            get
            {
                // RegionInfo needs a specific culture name such as "da-DK"; a neutral one such as
                // "da" makes it throw.
                return new RegionInfo(DeviceCulture.Name).TwoLetterISORegionName;
            }
        }
        public static CultureInfo GetCultureForLang(string lang)
        {
            CultureInfo cultureInfo;
            // Matching is ordinal and case-sensitive, so "DA" falls back to en-US, and a null lang
            // throws.
            if (lang.Equals("da"))
            {
                cultureInfo = new CultureInfo("da-Dk");
            }
            else if (lang.Equals("sv"))
            {
                cultureInfo = new CultureInfo("sv-SE");
            }
            else if (lang.Equals("de"))
            {
                cultureInfo = new CultureInfo("de-DE");
            }
            else if (lang.Equals("es"))
            {
                cultureInfo = new CultureInfo("es-ES");
            }
            else if (lang.Equals("fi"))
            {
                cultureInfo = new CultureInfo("fi-Fi");
            }
            else if (lang.Equals("fr"))
            {
                cultureInfo = new CultureInfo("fr-FR");
            }
            else if (lang.Equals("nb"))
            {
                cultureInfo = new CultureInfo("nb-NO");
            }
            else
                cultureInfo = new CultureInfo("en-US");
            
            return cultureInfo;
        }

    }
}
