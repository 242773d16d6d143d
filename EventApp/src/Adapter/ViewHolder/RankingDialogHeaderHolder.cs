/*
 * Renders the header of a dialogue entry: publish time, title, an optional image whose tap calls
 * the supplied action, and a description that may end in a show-more link. BindText fills the
 * fixed fields and records link offsets in the shared UrlsLinkSpan.UrlDictionary. It then
 * registers this holder as a one-shot pre-draw listener. OnPreDraw runs once the description's
 * line count is known. For question layouts it rebuilds the text with clickable links and, when
 * the text is long, shortens it. setWCAGFocus likewise registers a one-shot global-layout listener
 * that sends an accessibility focus event to the title.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using EventApp.HelperClasses;
using EventApp.Models;

using Square.Picasso;

using Color = Android.Graphics.Color;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses;
using Android.App;
using System.Linq;
using ImageViews.Rounded;
using AndroidX.CardView.Widget;

using Object = Java.Lang.Object;
using AndroidX.ConstraintLayout.Widget;
using Android.OS;
using Android.Net;
using Android.Runtime;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Implements both tree-observer listener interfaces itself, so the same instance is added and
    /// removed as the listener.
    /// </summary>
    public class RankingDialogHeaderHolder : RecyclerView.ViewHolder, ViewTreeObserver.IOnPreDrawListener, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public RoundedImageView MainImageView { get; internal set; }
        public TextView InfoTextView { get; internal set; }
        public TextView TimeTextView { get; internal set; }
        public TextView TittleTextView { get; internal set; }

        public View HeaderLayout { get; internal set; }

        /// <summary>
        /// Raw description, markup included, from the last bind with a description; OnPreDraw
        /// rebuilds the text from it.
        /// </summary>
        private string Description = string.Empty;
        /// <summary>
        /// When false, OnPreDraw leaves InfoTextView's text as it is.
        /// </summary>
        public bool IsQuestionLayout = true;
        /// <summary>
        /// LineCount first holds the measured line count and then the number of lines kept. With
        /// MaxLineCount at 4, text of four or more lines is cut to three.
        /// </summary>
        private int LineCount = 3;
        private int MaxLineCount = 4;
        public bool IsExpanded;
        /// <summary>
        /// Character offset where the last kept line ends, passed on to the show-more span.
        /// </summary>
        private int LineEndIndex;
        public RankingDialogHeaderHolder(View itemView, Action listener) : base(itemView)
        {

            HeaderLayout = itemView.FindViewById<View>(Resource.Id.HeaderLayout);
            TimeTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TimeTextView);
            TittleTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TittleTextView);

            InfoTextView = itemView.FindViewById<TextView>(Resource.Id.InfoTextView);
            MainImageView = itemView.FindViewById<RoundedImageView>(Resource.Id.RankingDialogImageView);
            // A tap on the image calls the action given to the constructor, with no arguments.
            MainImageView.Click += (sender, e) =>
            {
                listener();
            };
        }
        /// <summary>
        /// The focus event is sent only after the next layout pass, once the title view has been
        /// laid out.
        /// </summary>
        public void setWCAGFocus()
        {
            TittleTextView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }
        public void BindText(DialogueItemModel Dialogueitem, bool isQuestionLayout)
        {
            IsQuestionLayout = isQuestionLayout;
            if (Dialogueitem != null)
            {
                // The 12- or 24-hour format follows the device's clock setting.
                TimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(Android.Text.Format.DateFormat.Is24HourFormat(ItemView.Context), Dialogueitem.PublishedUTCDate);
                TittleTextView.Text = Dialogueitem.Title;
                if (!string.IsNullOrEmpty(Dialogueitem.ImageUrl))
                {
                    MainImageView.Visibility = ViewStates.Visible;
                    MyApp.picassoWithCache.Load(Dialogueitem.ImageUrl).Placeholder(Resource.Drawable.placeholder).Into(MainImageView);
                }
                if (!string.IsNullOrEmpty(Dialogueitem.Description))
                {
                    Description = Dialogueitem.Description;
                    InfoTextView.Visibility = ViewStates.Visible;
                    // Newlines become <br> because FromHtml treats plain line breaks as ordinary
                    // whitespace.
                    SpannableString s = new SpannableString(Android.Text.Html.FromHtml(Description.Replace("\n", "<br>")));
                    Linkify.AddLinks(s, MatchOptions.All);
                    // The dictionary is static and shared, so it is cleared before filling. It
                    // maps each link's start offset in the rendered text to its URL.
                    UrlsLinkSpan.UrlDictionary.Clear();
                    foreach (URLSpan span in s.GetSpans(0, s.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        var start = s.GetSpanStart(span);
                        UrlsLinkSpan.UrlDictionary.Add(start, span.URL);
                    }
                    Utils.ShowMoreBind = false;
                    // Deferred to the next draw because shortening the text depends on its
                    // laid-out line count.
                    InfoTextView.ViewTreeObserver.AddOnPreDrawListener(this);
                }
            }
        }

        public bool OnPreDraw()
        {
            // Removed first, so the text rewrite below, which causes another draw, runs once per
            // bind.
            InfoTextView.ViewTreeObserver.RemoveOnPreDrawListener(this);
            if (IsQuestionLayout)
            {
                try
                {

                    InfoTextView.Text = Description;

                    Android.Text.SpannableStringBuilder ssb = new Android.Text.SpannableStringBuilder(Android.Text.Html.FromHtml(Description));
                    string showmore = "..." + Application.Context.Resources.GetString(Resource.String.showMore);
                    LineCount = InfoTextView.LineCount;

                    // Four or more measured lines trigger the cut. LineCount becomes 3, so
                    // GetLineEnd(2) gives the offset where the third line ends.
                    if (LineCount >= MaxLineCount)
                    {
                        LineCount = MaxLineCount - 1;
                        int start = 0;
                        LineEndIndex = InfoTextView.Layout.GetLineEnd(LineCount - 1);
                        int end = LineEndIndex;
                        // Cut offsets come from the laid-out plain text yet are applied to the raw
                        // Description, so any HTML markup moves the cut point. A third line shorter
                        // than the label is dropped whole, never more.
                        string text = Description.Substring(start, end);
                        text = text.Substring(0, Math.Max(InfoTextView.Layout.GetLineEnd(LineCount - 2), text.Length - (showmore.Length + 1))) + " " + showmore;
                        string htmlText = text.Replace("\n", "<br>");
                        InfoTextView.Text = htmlText;

                        ssb = new SpannableStringBuilder((Html.FromHtml(htmlText)));
                        ForegroundColorSpan textGrey = new ForegroundColorSpan(Util.GetColorEx(ItemView.Context, Resource.Color.grey));
                        // The label and its leading space are the last showmore.Length + 1
                        // characters of the rendered text, so both spans cover exactly that tail.
                        int showMoreStart = ssb.Count() - (showmore.Length + 1);
                        int showMoreEnd = ssb.Count();

                        // The click span receives the full description along with the kept line
                        // count and the cut offset.
                        var showMoreClickSpan = new MyClickableSpan(ItemView.Context, LineCount, LineEndIndex, InfoTextView, Description);

                        ssb.SetSpan(showMoreClickSpan, showMoreStart, showMoreEnd, SpanTypes.ExclusiveExclusive);
                        ssb.SetSpan(textGrey, showMoreStart, showMoreEnd, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        System.Console.WriteLine("error in");
                    }

                    // Links are found again on the final builder, a new object without the earlier
                    // spans. Each URLSpan found is then swapped for a UrlsLinkSpan over the same
                    // range.
                    Linkify.AddLinks(ssb, MatchOptions.All);

                    foreach (URLSpan span in ssb.GetSpans(0, ssb.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        var start = ssb.GetSpanStart(span);
                        var end = ssb.GetSpanEnd(span);
                        var urlClick = new UrlsLinkSpan(ItemView.Context, span.URL, start);
                        ssb.SetSpan(urlClick, start, end, SpanTypes.ExclusiveExclusive);
                        ssb.RemoveSpan(span);
                    }

                    // LinkMovementMethod lets the clickable spans receive taps.
                    InfoTextView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    InfoTextView.SetText(ssb, TextView.BufferType.Spannable);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error in");
                }
            }
            // Returning true lets the current draw go ahead.
            return true;
        }

        public void OnGlobalLayout()
        {
            // Sent once, because the listener removes itself, so later layouts do not move focus
            // back to the title.
            TittleTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
            TittleTextView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
        }
    }
}
