/*
 * Turns a hex color string into an MvxColor. A null or empty input becomes opaque black, and a
 * leading "#" is stripped before parsing.
 */
using System;
using MvvmCross.Platform.UI;

namespace EventApp.Core.Lib.Extensions
{
    public static class ColorExtensions
    {
        public static MvxColor HexToMvxColor(this string hexColor)
        {
            if (string.IsNullOrEmpty(hexColor))
                hexColor = "000000";

            hexColor = hexColor.Replace("#", "");

            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;

            int start = 0;

            // Eight digits are read as AARRGGBB, so "#80FF0000" gives alpha 128 and pure red; any
            // other length reads the first six digits as RRGGBB with alpha 255. Fewer than six
            // digits throws from Substring, and non-hex digits throw from byte.Parse.
            if (hexColor.Length == 8)
            {
                a = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                start = 2;
            }

            r = byte.Parse(hexColor.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
            g = byte.Parse(hexColor.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
            b = byte.Parse(hexColor.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            return new MvxColor(r, g, b, a);    
        }
    }
}
