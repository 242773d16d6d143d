/*
 * Binds one track row of a RecyclerView list to a ProgramItemVM. The constructor looks up each
 * child view once. BindText, called on every bind, sets the title and start time, then either
 * loads the track image or draws a colored calendar badge, and last sets the show-all or show-less
 * label with its arrow. Because rows are recycled, each bind overwrites the text and visibility it
 * uses.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

using Java.Util;

using EventApp.HelperClasses;

using RenleDex.Standard.HelperClasses;

using RecyclerWithExpandableView.Model;

using Android.Graphics.Drawables;

namespace EventApp.Adapter.ViewHolder
{
    class TrackViewHolder : RecyclerView.ViewHolder
    {

        public TextView programTracktxtView { get; set; }
        public TextView prgTrackDateTimeTxtView { get; set; }
        public ImageView trackImageView { get; set; }
        public TextView trackTxtImageView { get; set; }
        public TextView trackTxtShowMore { get; set; }

        public TextView trackTxtToggleArrow { get; set; }

        public Google.Android.Material.Card.MaterialCardView programtrackcardView { get; set; }


        /// <summary>
        /// Lookups run once per inflated row, and each later BindText call reuses these references
        /// instead of searching the view tree again.
        /// </summary>
        public TrackViewHolder(View view) : base(view)
        {
            programTracktxtView = view.FindViewById<TextView>(Resource.Id.programTracktxtView);
            prgTrackDateTimeTxtView = view.FindViewById<TextView>(Resource.Id.prgTrackDateTimeTxtView);
            trackImageView = view.FindViewById<ImageView>(Resource.Id.trackImageView);
            trackTxtImageView = view.FindViewById<TextView>(Resource.Id.trackTxtImageView);
            trackTxtShowMore = view.FindViewById<TextView>(Resource.Id.trackTxtShowMore);
            trackTxtToggleArrow = view.FindViewById<TextView>(Resource.Id.trackTxtToggleArrow);
            programtrackcardView = view.FindViewById<Google.Android.Material.Card.MaterialCardView>(Resource.Id.programtrackcardView);
        }
        public void BindText(ProgramItemVM programItemVM)
        {
            // The arrow glyphs set in ToggleShowMore are drawn with this typeface, so it must be
            // set before those glyphs can show as icons.
            trackTxtToggleArrow.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);

            programTracktxtView.Text = programItemVM.title;

            // Time comes from the first sub-item only; with no sub-items the text is cleared, so
            // a recycled row does not keep a previous track's time.
            if (programItemVM.subProgramItems?.Any() == true)
                prgTrackDateTimeTxtView.Text = DateTimeStandardFormatsHelper.Instance.GetProgramListTime(programItemVM.subProgramItems[0].startDate);
            else
                prgTrackDateTimeTxtView.Text = string.Empty;

            programTracktxtView.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);

            SetImageToTrackItem(programItemVM);

            ToggleShowMore(programItemVM);
        }

        /// <summary>
        /// Exactly one of the image view and the badge text view is visible after this runs.
        /// Invisible rather than Gone keeps both in the layout, so the row does not shift between
        /// the two cases.
        /// </summary>
        void SetImageToTrackItem(ProgramItemVM programItemVM)
        {
            if (!string.IsNullOrEmpty(programItemVM.ImageUrl))
            {
                trackImageView.Visibility = ViewStates.Visible;
                trackTxtImageView.Visibility = ViewStates.Invisible;

                // The default drawable shows until the remote image arrives.
                MyApp.picassoWithCache.Load(programItemVM.ImageUrl)
                    .Placeholder(Resource.Drawable.defaultImage)
                    .Into(trackImageView);

            }
            else
            {
                trackImageView.Visibility = ViewStates.Invisible;
                trackTxtImageView.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                trackTxtImageView.Text = FontAwesomeCodeHelper.CALENDAR;

                // TrackColor must be a string that Color.ParseColor accepts, such as "#1E88E5";
                // anything else makes the call throw and the bind fails.
                var color = Android.Graphics.Color.ParseColor(programItemVM.TrackColor);
                // The glyph color contrasts with the fill: a dark track color gets a white
                // calendar icon and a light one gets black.
                trackTxtImageView.SetTextColor(Util.IsColorDark(color) ? Android.Graphics.Color.White : Android.Graphics.Color.Black);
                

                var shape = new Android.Graphics.Drawables.GradientDrawable();
                shape.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                // A 100 px radius rounds the background into a pill or circle shape for badges of
                // ordinary size.
                shape.SetCornerRadius(100);
                shape.SetColor(color);
                // The 1 px stroke uses the fill color, so the edge blends into the fill.
                shape.SetStroke(1, color);

                // A new drawable is built on each bind, so rows never share one background and
                // each keeps its own track color.
                trackTxtImageView.Background = shape;
                trackTxtImageView.Visibility = ViewStates.Visible;
            }
        }
        void ToggleShowMore(ProgramItemVM programItemVM)
        {
            if (programItemVM.IsExpanded == false)
            {
                var showAllText = ItemView.Context.GetString(Resource.String.showAllTitle);

                // For 3 sub-items this gives the show-all label followed by " (3)", and a null
                // list counts as 0.
                trackTxtShowMore.Text = showAllText.ToString() + " (" + (programItemVM.subProgramItems?.Count ?? 0).ToString()
                    + ")";
                trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWUP;
            }
            else
            {
                trackTxtShowMore.Text = ItemView.Context.GetString(Resource.String.showLessTitle);
                trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWDOWN;
            }
            
        }


    }
}
