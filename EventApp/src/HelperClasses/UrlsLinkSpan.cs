using System.Collections.Generic;
using Android.Content;
using Android.Text.Style;
using Android.Views;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// A link in a dialogue's description; a tap opens its URL. UrlDictionary holds the links of
    /// the description shown last, by where each starts.
    /// </summary>
    public class UrlsLinkSpan : ClickableSpan
    {
        public static Dictionary<int, string> UrlDictionary = new Dictionary<int, string>();

        private readonly Context context;
        private readonly string url;
        private readonly int start;

        public UrlsLinkSpan(Context context, string url, int start)
        {
            this.context = context;
            this.url = url;
            this.start = start;
        }

        public override void OnClick(View widget)
        {
            var link = UrlDictionary.TryGetValue(start, out var known) ? known : url;
            context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
        }
    }
}
