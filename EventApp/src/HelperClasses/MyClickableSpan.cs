using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// The "show more" at the end of a shortened description: a tap shows the whole description.
    /// </summary>
    public class MyClickableSpan : ClickableSpan
    {
        private readonly TextView textView;
        private readonly string fullDescription;

        public MyClickableSpan(Context context, int lineCount, int lineEndIndex, TextView textView, string fullDescription)
        {
            this.textView = textView;
            this.fullDescription = fullDescription;
        }

        public override void OnClick(View widget)
        {
            textView.TextFormatted = Html.FromHtml(fullDescription.Replace("\n", "<br>"));
        }
    }
}
