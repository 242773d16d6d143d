/*
 * Xamarin.Forms controls and a converter. TextLabel and TextButton share one table from style name
 * to font size, applied when labelTYpe is set; null or unknown names keep the current size. The
 * other classes fix the font family, map LinesLimit onto MaxLines, or invert booleans.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label whose labelTYpe sets its font size; CustomFontSize ("bold" or "normal") its weight.
    /// </summary>
    public class TextLabel : Label
    {
        internal static readonly Dictionary<string, double> Sizes = new Dictionary<string, double>
        {
            { "setupprofile", 18 }, { "postsubmit", 16 }, { "participantname", 15 }, { "participanttitle", 12 },
            { "posttime", 12 }, { "postattach", 15 }, { "noactivityfeed", 16 }, { "likestext", 13 },
            { "likebutton", 14 }, { "commentbutton", 14 }
        };

        /// <summary>
        /// Defaults to "normal". Only the exact string "bold" makes the text bold, and any other
        /// value clears the weight. The handler runs only when the value changes, so the default
        /// leaves FontAttributes untouched.
        /// </summary>
        public static readonly BindableProperty CustomFontSizeProperty = BindableProperty.Create("CustomFontSize", typeof(string), typeof(TextLabel), "normal",
            propertyChanged: (b, o, n) => ((TextLabel)b).FontAttributes = (string)n == "bold" ? FontAttributes.Bold : FontAttributes.None);

        string type;

        public string labelTYpe
        {
            get => type;
            set
            {
                type = value;
                if (value != null && Sizes.TryGetValue(value, out var size))
                    FontSize = size;
            }
        }
    }

    public class TextButton : Button
    {
        string type;

        public string labelTYpe
        {
            get => type;
            set
            {
                type = value;
                if (value != null && TextLabel.Sizes.TryGetValue(value, out var size))
                    FontSize = size;
            }
        }
    }

    public class FontAwesomeLabel : Label
    {
        public FontAwesomeLabel()
        {
            FontFamily = "FontAwesome";
        }
    }

    public class PlaceholderEditor : Editor
    {
    }

    public class LimitedLabel : Label
    {
        public int LinesLimit { get => MaxLines; set => MaxLines = value; }
    }

    public class BoolInverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a true bool, including null, converts to true; true converts to
        /// false. ConvertBack does the same.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
