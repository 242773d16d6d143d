/*
 * Fills one information item card in a RecyclerView list with the item's title and a single image
 * area. Depending on the item, that area shows a full-size image, a circular icon, or, when there
 * is no icon URL, a glyph badge colored from the current app's color profile. Images load through
 * Glide with the app icon as placeholder. A tap on the card reports the holder's position to the
 * listener.
 */
using System;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Refractored.Controls;
using Android.Graphics;
using Android.Widget;
using RenleDex.Standard.ModelsRequest;
using static RenleDex.Standard.Util.Enums;
using Bumptech.Glide;
using RenleDex.Standard.HelperClasses;
using AndroidX.AppCompat.Graphics.Drawable;
using Android.Graphics.Drawables;
using static Android.Views.ViewGroup;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using EventApp.HelperClasses;

namespace EventApp.Adapter.ViewHolder
{
    class InformationItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView InformationTitle { get; set; }
        public TextView txtInformationImage { get; set; }
        public CircleImageView InformationImage { get; set; }
        public CardView CardView { get; internal set; }

        public ImageView FullImageView { get; internal set; }

        public InformationItemViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CardView = itemView.FindViewById<CardView>(Resource.Id.cardInformationItems);
            InformationTitle = itemView.FindViewById<TextView>(Resource.Id.informationItemTitletxtView);
            InformationImage = itemView.FindViewById<CircleImageView>(Resource.Id.informationItemimageView);
            txtInformationImage = itemView.FindViewById<TextView>(Resource.Id.informationItemtxtView);
            FullImageView = itemView.FindViewById<ImageView>(Resource.Id.informationItemFullimageView);
            // Position is read at tap time, so the listener receives the holder's position at that
            // moment.
            CardView.Click += (sender, e) => listener(Position);
        }
        /// <summary>
        /// Every image view's visibility is set on each call, so a recycled holder keeps none of an
        /// earlier item's image state.
        /// </summary>
        public void BindText(CustomCategoryItem customCategoryItem)
        {
            txtInformationImage.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
            InformationTitle.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
            InformationTitle.Text = customCategoryItem.Name;
            txtInformationImage.Text = "\uF05A";
            // The glyph view starts hidden; only the no-URL branch with an ApplicationInformation
            // record shows it again.
            txtInformationImage.Visibility = ViewStates.Gone;
            if (customCategoryItem.IconUrl.IsValidString())
            {
                // IsFullImage picks the target view; the other one is made Invisible rather than
                // Gone, so it still takes up its layout space.
                if (customCategoryItem.IsFullImage)
                {
                    FullImageView.Visibility = ViewStates.Visible;
                    InformationImage.Visibility = ViewStates.Invisible;
                    Glide.With(ItemView.Context)
                       .Load(customCategoryItem.IconUrl)
                       .Placeholder(Resource.Drawable.ic_app_icon)
                       .Into(FullImageView);
                }
                else
                {
                    FullImageView.Visibility = ViewStates.Invisible;
                    InformationImage.Visibility = ViewStates.Visible;
                    Glide.With(ItemView.Context)
                       .Load(customCategoryItem.IconUrl)
                       .Placeholder(Resource.Drawable.ic_app_icon)
                       .Into(InformationImage);
                }
            }
            else
            {
                FullImageView.Visibility = ViewStates.Invisible;
                InformationImage.Visibility = ViewStates.Invisible;
                // Reads the current app id and then its record, blocking on both tasks with
                // Result. If the record is null, both image views stay invisible and the glyph
                // stays hidden, leaving only the title.
                var _applicationDetails = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(AndroidSecureStorage.GetInstance().GetCurrentAppId().Result).Result;
                if (_applicationDetails != null)
                {
                    txtInformationImage.Visibility = ViewStates.Visible;
                    GradientDrawable gd = new GradientDrawable();
                    gd.SetShape(ShapeType.Rectangle);
                    gd.SetCornerRadius(100);
                    gd.SetColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                    gd.SetStroke(1, Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                    txtInformationImage.SetTextColor(ItemView.Context.GetColorEx(Resource.Color.colorSecondary));
                    txtInformationImage.SetBackgroundColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                    txtInformationImage.SetTextColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                    // When Util.IsColorDark reports the background color as not dark, fill, stroke
                    // and text swap to the opposite colors, and the text color set here replaces
                    // those assigned above.
                    if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor)))
                    {
                        gd.SetColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                        gd.SetStroke(1, Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                        txtInformationImage.SetTextColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                    }
                    // The drawable replaces the plain background color set above; its corner
                    // radius of 100 rounds a small view into a pill or circle.
                    txtInformationImage.Background = gd;

                }
            }
        }
    }
}
