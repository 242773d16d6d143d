/*
 * Binds one program entry to a recycled list row: the title, date, favourite icon, an image or a
 * fallback clock badge, tag chips and the card style. The constructor finds the child views once.
 * It also loads the current app's information record, whose color profile later tints the fallback
 * badge. BindText is the entry point for each bind. It calls SetImageToProgramItem and
 * SetViewMarginsForItems, and calls SetProgramTags when tags are given. Because RecyclerView
 * reuses holders, these helpers set visibility and style in both branches of their main choice
 * rather than relying on the layout's defaults.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.RecyclerWithExpandableView.Model;
using EventApp.HelperClasses;
using Google.Android.Material.Card;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Square.Picasso;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CardView.Widget;
using Rg.Plugins.Popup.Interfaces;
using Rg.Plugins.Popup.Services;
using Java.Lang;
using Android.OS;
using EventApp.HelperClasses.Calendar;
using EventApp.Activity;
using Com.Google.Android.Flexbox;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Holds references to one program row's child views, found once in the constructor and rebound
    /// for each item assigned to this holder.
    /// </summary>
    public class ProgramItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView programItemtxtView { get; set; }
        public TextView prgImageText { get; set; }
        public ImageView prgImageView { get; set; }
        public TextView prgItemFavView { get; set; }
        public TextView prgDateTimeView { get; set; }
        public ViewAnimator viewTrackVerticalLine { get; set; }
        public TextView tagOneTxtView { get; set; }
        public TextView tagTwoTxtView { get; set; }
        public TextView tagThreeTxtView { get; set; }
        /// <summary>
        /// Flex container around the three tag views; it is hidden as a whole when there are no
        /// tags.
        /// </summary>
        public FlexboxLayout tagsWrapper;
        /// <summary>
        /// Current app's record, loaded in the constructor. Its colorProfile supplies the badge
        /// colors, and when it is null SetImageToProgramItem leaves both image views as they were.
        /// </summary>
        public ApplicationInformation _applicationInfo;
        public MaterialCardView prgItemCardView { get; set; }
        public ConstraintLayout prgParentItemLayout { get; set; }

        private readonly int _appId;
        private readonly int _eventId;

        public ProgramItemViewHolder(View view) : base(view)
        {
            programItemtxtView = view.FindViewById<TextView>(Resource.Id.programItemTitle);
            prgDateTimeView = view.FindViewById<TextView>(Resource.Id.prgDateTime);
            prgImageText = view.FindViewById<TextView>(Resource.Id.prgImageText);
            prgImageView = view.FindViewById<ImageView>(Resource.Id.prgImageView);
            prgItemFavView = view.FindViewById<TextView>(Resource.Id.prgItemFav);
            prgItemCardView = view.FindViewById<MaterialCardView>(Resource.Id.programCardView);
            viewTrackVerticalLine = view.FindViewById<ViewAnimator>(Resource.Id.prgTrackColorLine);
            tagsWrapper = view.FindViewById<FlexboxLayout>(Resource.Id.program_tag_wrap);
            tagOneTxtView = view.FindViewById<TextView>(Resource.Id.tagOne);
            tagTwoTxtView = view.FindViewById<TextView>(Resource.Id.tagTwo);
            tagThreeTxtView = view.FindViewById<TextView>(Resource.Id.tagThree);
            prgParentItemLayout = view.FindViewById<ConstraintLayout>(Resource.Id.prgParentLayout);
            // Each .Result blocks the constructor until its storage or database task finishes, so
            // the ids and the record are ready before the first bind.
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // The storage key is built from the app id, so each app keeps its own event id.
            // TryParse leaves _eventId at 0 when the stored value is missing or not a number.
            int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, $"GlobalEventId")).Result, out _eventId);
            // Fetched by the app id read above; a null result makes the image step skip its work.
            _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
        }

        /// <summary>
        /// tagsList may be null, in which case the tag wrapper is hidden, so a recycled holder
        /// shows none of the previous item's tags.
        /// </summary>
        public void BindText(ProgramItemVM programItemVM, string[] tagsList)
        {

            // The favourite view shows a glyph from the icon font rather than an image, so its
            // typeface is set on every bind along with the filled or outline glyph below.
            prgItemFavView.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
            programItemtxtView.Text = programItemVM.title;
            prgDateTimeView.Text = programItemVM.programDate;
            prgItemFavView.Text = programItemVM.IsFavourite ? FontAwesomeCodeHelper.FAVOURITEFILLTAG : FontAwesomeCodeHelper.FAVOURITEHOLOTAG;
            programItemtxtView.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
            SetImageToProgramItem(programItemVM.ImageUrl);
            // Called on every bind, since a recycled holder may have been styled for the other
            // kind of item.
            SetViewMarginsForItems(programItemVM.IsTrackSubItem);
            if (tagsList != null)
            {
                SetProgramTags(tagsList);
            }
            else
            {
                tagsWrapper.Visibility = ViewStates.Gone;
            }
            // Filled favourites get the favourite color and all others the tab text color, so a
            // holder reused from a favourite item loses its highlight.
            if (programItemVM.IsFavourite)
            {
                prgItemFavView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.Favourite));
            }
            else
            {
                prgItemFavView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.tabTextColorSelected));
            }
            // Only sub-items show the track line, so only they need its color. TrackColor must be
            // a string that ParseColor accepts, such as #RRGGBB.
            if (programItemVM.IsTrackSubItem)
            {
                viewTrackVerticalLine.SetBackgroundColor(Color.ParseColor(programItemVM.TrackColor));
            }
        }

        /// <summary>
        /// Shows the remote image when a URL is given, and otherwise a round clock badge in the
        /// app's top-bar colors. The image and the badge occupy the same spot, so each branch makes
        /// the other one invisible.
        /// </summary>
        private void SetImageToProgramItem(string imageUrl)
        {
            if (_applicationInfo != null)
            {
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    prgImageView.Visibility = ViewStates.Visible;
                    prgImageText.Visibility = ViewStates.Invisible;
                    // Picasso shows the placeholder drawable in the view until the downloaded
                    // image is set.
                    MyApp.picassoWithCache.Load(imageUrl).Placeholder(Resource.Drawable.gardelin_screen_image).Into(prgImageView);


                }
                else
                {
                    prgImageText.Visibility = ViewStates.Visible;
                    prgImageText.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.black));
                    prgImageText.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                    prgImageText.Text = FontAwesomeCodeHelper.CLOCK;
                    prgImageText.SetBackgroundColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    prgImageText.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));

                    // The oval drawable replaces the flat background color set above and gives the
                    // badge its round shape.
                    var bgShape = new GradientDrawable();
                    bgShape.SetShape(ShapeType.Oval);
                    bgShape.SetCornerRadius(100);
                    bgShape.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    bgShape.SetStroke(1, Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    // This is a contrast rule. On a dark top-bar background, the badge is
                    // background-colored with a foreground-colored glyph. On a light background
                    // the two colors swap, so a white bar with dark text gives a dark oval with a
                    // white clock.
                    if (!Util.IsColorDark(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor)))
                    {
                        bgShape.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                        bgShape.SetStroke(1, Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                        prgImageText.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    }
                    prgImageText.Background = bgShape;
                    prgImageView.Visibility = ViewStates.Invisible;
                }
            }
        }


        /// <summary>
        /// Switches the card between two styles. Track sub-items get a flat, square, outlined card
        /// with a 10 dp left and 8 dp right margin and a visible track line. All other items get a
        /// raised card with 8 dp rounded corners, no margins and no track line. Both branches
        /// assign the same set of card properties, so neither style carries over into a reused
        /// holder.
        /// </summary>
        private void SetViewMarginsForItems(bool isTrackSubItem)
        {
            if (isTrackSubItem)
            {
                viewTrackVerticalLine.Visibility = ViewStates.Visible;
                prgItemCardView.UseCompatPadding = false;
                prgItemCardView.CardElevation = 0;
                prgItemCardView.Elevation = 0;
                prgItemCardView.Radius = 0;
                prgItemCardView.StrokeWidth = 1;
                prgItemCardView.SetContentPadding(5, 0, 5, 0);
                prgItemCardView.PreventCornerOverlap = true;
                // The cast requires the card's parent to give it margin-capable layout params. The
                // margins are changed in place, so RequestLayout is needed for them to take
                // effect.
                var cardParams = ((ViewGroup.MarginLayoutParams)prgItemCardView.LayoutParameters);
                int margin_10dpInPx = (int)Util.DipToPixels(ItemView.Context, 10.0f);
                int margin_8dpInPx = (int)Util.DipToPixels(ItemView.Context, 8.0f);
                cardParams.SetMargins(margin_10dpInPx, 0, margin_8dpInPx, 0);
                prgItemCardView.RequestLayout();
                prgItemCardView.Invalidate();
            }
            else
            {
                prgItemCardView.UseCompatPadding = true;
                prgItemCardView.Radius = Util.DipToPixels(ItemView.Context, 8.0f);
                prgItemCardView.CardElevation = Util.DipToPixels(ItemView.Context, 5); // overall elevation
                prgItemCardView.Elevation = Util.DipToPixels(ItemView.Context, 3);
                prgItemCardView.StrokeWidth = 0;

                prgItemCardView.SetContentPadding(0, 0, 0, 0);
                prgItemCardView.PreventCornerOverlap = false;
                prgItemCardView.Invalidate();
                viewTrackVerticalLine.Visibility = ViewStates.Gone;
                ((ViewGroup.MarginLayoutParams)prgItemCardView.LayoutParameters).SetMargins(0, 0, 0, 0);
                prgItemCardView.RequestLayout();
            }
        }

        /// <summary>
        /// Fills at most three tag slots: the first two tags by name, and the third as a count of
        /// the remaining tags. Five tags, for example, show the first tag, the second tag and "  +
        /// 3" (5 minus the 2 shown). Two tags show both and hide the third slot. Indices above 2
        /// match no branch, so those tags only affect the count.
        /// </summary>
        private void SetProgramTags(string[] tagsList)
        {
            var tags_show = 2;
            var totalCount = tagsList.Length;
            if (totalCount > 0)
            {
                tagsWrapper.Visibility = ViewStates.Visible;
                for (int i = 0; i < totalCount; i++)
                {
                    if (i == 0)
                    {
                        tagOneTxtView.Text = tagsList[i];
                        // A tag longer than 17 characters is cut to its first 14 plus three dots,
                        // so a 20-character tag becomes 17 characters; a tag of exactly 17 stays
                        // whole.
                        tagOneTxtView.Text = tagOneTxtView.Text.Length > 17 ? tagOneTxtView.Text.Substring(0, 14) + "..." : tagOneTxtView.Text;///more than 17 char add dots
                        tagOneTxtView.Ellipsize = TextUtils.TruncateAt.End;
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        // Hiding slots two and three here covers the one-tag case; later
                        // iterations turn them back on when more tags exist.
                        tagTwoTxtView.Visibility = ViewStates.Gone;
                        tagThreeTxtView.Visibility = ViewStates.Gone;
                    }
                    else if (i == 1)
                    {
                        tagTwoTxtView.Text = tagsList[i];
                        tagTwoTxtView.Text = tagTwoTxtView.Text.Length > 17 ? tagTwoTxtView.Text.Substring(0, 14) + "..." : tagTwoTxtView.Text;///more than 17 char add dots
                        tagTwoTxtView.Ellipsize = TextUtils.TruncateAt.End;
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        tagTwoTxtView.Visibility = ViewStates.Visible;
                        tagThreeTxtView.Visibility = ViewStates.Gone;
                    }
                    else if (i == 2)
                    {
                        // tags_show is the number of named slots, so the label counts the tags
                        // that are not listed.
                        tagThreeTxtView.Text = string.Format("  + {0}", totalCount - tags_show);
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        tagTwoTxtView.Visibility = ViewStates.Visible;
                        tagThreeTxtView.Visibility = ViewStates.Visible;
                    }
                }
            }
            else
            {
                // An empty array hides the wrapper just as a null tag list does in BindText.
                tagsWrapper.Visibility = ViewStates.Gone;
            }

        }
    }
}
