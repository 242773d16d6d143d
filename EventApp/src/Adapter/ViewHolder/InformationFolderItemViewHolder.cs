/*
 * Fills one folder card in a RecyclerView list with the folder's title and icon, plus a preview of
 * up to four slots for the custom categories stored in that folder. The constructor reads the
 * current app id and event id from AndroidSecureStorage once. BindText then sets the title and
 * icon and calls SetFolderInsideItemsImages, which queries the local database for the folder's
 * categories, filtered by event and by the participant's groups. Each slot shows either a
 * Glide-loaded image or a glyph badge drawn by SetTextViewGradient in the app's top-navigation
 * colors. A tap on the card reports the holder's position to the listener.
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
using RenleDex.Standard.Data;

namespace EventApp.Adapter.ViewHolder
{
    class InformationFolderItemViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// App id read once in the constructor; SetTextViewGradient uses it to load the
        /// ApplicationInformation record whose color profile colors every badge.
        /// </summary>
        private readonly int _appId;
        /// <summary>
        /// Event id used to filter the folder's categories; it stays 0 when the stored string does
        /// not parse as an int.
        /// </summary>
        private readonly int _eventId;

        public TextView FolderTitle { get; set; }
        public CircleImageView imageViewOne { get; set; }
        public CircleImageView imageViewTwo { get; set; }
        public CircleImageView imageViewThree { get; set; }
        public CircleImageView imageViewFour { get; set; }
        public TextView imageTxtOne { get; set; }
        public TextView imageTxtTwo { get; set; }
        public TextView imageTxtThree { get; set; }
        /// <summary>
        /// Containers for the four preview slots; SetVisiblityForImageItems shows or hides whole
        /// slots through these, whatever the image or text inside each is doing.
        /// </summary>
        public FrameLayout parentImageOne { get; set; }
        public FrameLayout parentImageTwo { get; set; }
        public FrameLayout parentImageThree { get; set; }
        public FrameLayout parentImageFour { get; set; }
        public CircleImageView FolderImage { get; set; }
      
        /// <summary>
        /// Text view of the fourth slot, which shows either a glyph or the "+N" overflow count when
        /// the folder has more than four categories.
        /// </summary>
        public TextView imagetxtViewFour { get; set; }
        public TextView FolderImageText { get; set; }
      

        public CardView CardView { get; internal set; }

        /// <summary>
        /// Looks up every child view in the inflated item layout, wires the card click, and reads
        /// the app and event ids by blocking on the storage tasks with Result.
        /// </summary>
        public InformationFolderItemViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CardView = itemView.FindViewById<CardView>(Resource.Id.cardInformation);
            FolderTitle = itemView.FindViewById<TextView>(Resource.Id.txtInformationFolderTitle);
            imageViewOne = itemView.FindViewById<CircleImageView>(Resource.Id.CircleImageIfmationone);
            imageViewTwo = itemView.FindViewById<CircleImageView>(Resource.Id.CircleImageIfmationtwo);
            imageViewThree = itemView.FindViewById<CircleImageView>(Resource.Id.CircleImageIfmationThird);
            imageViewFour = itemView.FindViewById<CircleImageView>(Resource.Id.CircleImageIfmationFour);
            imagetxtViewFour = itemView.FindViewById<TextView>(Resource.Id.txtCircleImageIfmationFour);
            imageTxtOne = itemView.FindViewById<TextView>(Resource.Id.txtCircleImageIfmationone);
            imageTxtTwo = itemView.FindViewById<TextView>(Resource.Id.txtCircleImageIfmationtwo);
            imageTxtThree = itemView.FindViewById<TextView>(Resource.Id.txtCircleImageIfmationThird);

            parentImageOne = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageOne);
            parentImageTwo = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageTwo);
            parentImageThree = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageThree);
            parentImageFour = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageFour);

            FolderImage = itemView.FindViewById<CircleImageView>(Resource.Id.CircleImageInformationFolder);       
            FolderImageText = itemView.FindViewById<TextView>(Resource.Id.txtCircleImageInformationFolder);

            // Position is read when the tap happens, so the listener gets the holder's position at
            // that moment rather than at creation.
            CardView.Click += (sender, e) => listener(Position);

            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // The event id is stored per app, under a key built from the app id and
            // "GlobalEventId", so the app id must be read first.
            var response = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            // TryParse writes 0 into _eventId on failure, so a missing or non-numeric value yields
            // event id 0 instead of an exception.
            int.TryParse(response, out _eventId);
        }
        /// <summary>
        /// Binds one folder: bold title, then folder icon or fallback glyph, then the category
        /// preview slots. Slot visibility is set again on each bind because holders are reused for
        /// other folders.
        /// </summary>
        public void BindText(CategoryFolder categoryFolder)
        {
            FolderTitle.Text = categoryFolder.Name;
            FolderTitle.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
           
            var FolderIconUrl = categoryFolder.IconUrl;
            // IsValidString decides between loading the remote icon and showing the glyph badge;
            // each path hides the other view, so only one of the two shows after binding.
            if (FolderIconUrl.IsValidString())
            {
                SetImageViewIconInsideFolders(FolderImage, FolderImageText, FolderIconUrl);
            }
            else
            {
                // Passes its own glyph code instead of the default that category slots use, so a
                // folder without an icon gets a different glyph from a category without one.
                SetImageViewTextInsideFolders(FolderImageText, FolderImage, "\uF07C");
            }
            SetFolderInsideItemsImages(categoryFolder);
        }

        /// <summary>
        /// Starts an asynchronous Glide load of url into imageView and switches the slot to image
        /// mode by showing the image and hiding its text twin; the picture may appear after this
        /// method returns.
        /// </summary>
        private void SetImageViewIconInsideFolders(Android.Widget.ImageView imageView, Android.Widget.TextView imageTxt,string url)
        {
            Glide.With(ItemView.Context)
                 .Load(url)
                 .Into(imageView);

            imageView.Visibility = ViewStates.Visible;
            imageTxt.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Chooses how many preview slots to fill from the number of categories the database
        /// returns for this folder, event and participant groups. Counts 1 to 4 fill that many
        /// slots in list order; above 4, three slots show categories and the fourth shows how many
        /// remain.
        /// </summary>
        void SetFolderInsideItemsImages(CategoryFolder categoryFolder)
        {

            // The participant's groups are passed to the query, so two participants can get
            // different previews for the same folder.
            var participantInfo = SQLClient.getInstance().GetParticipantInformation();
            var customCategoryList = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(categoryFolder.Id, _eventId, participantInfo.ParticipantGroups);
            var customCategoryCount = customCategoryList.Count;
            // With zero categories every slot is hidden, so a recycled holder shows none of an
            // earlier folder's slots.
            if (customCategoryCount > 0)
            {
                if (customCategoryCount == 1)
                {
                    var iconUrl = customCategoryList[0].IconUrl;
                    if (iconUrl.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtOne,imageViewOne);
                    }
                   
                    // Hides slots two to four through their parent frames, so views left over from
                    // a folder bound earlier stay out of sight.
                    SetVisiblityForImageItems(true, false, false, false);
                }
                else if (customCategoryCount == 2)
                {
                    var iconUrlFirst = customCategoryList[0].IconUrl;
                    var iconUrlSecond = customCategoryList[1].IconUrl;
                    if (iconUrlFirst.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrlFirst);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtOne, imageViewOne);
                    }
                    if (iconUrlSecond.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrlSecond);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo);
                    }
                   
                    SetVisiblityForImageItems(true, true, false, false);
                }
                else if (customCategoryCount == 3)
                {
                    var iconUrlFirst = customCategoryList[0].IconUrl;
                    var iconUrlSecond = customCategoryList[1].IconUrl;
                    var iconUrlThird = customCategoryList[2].IconUrl;
                    if(iconUrlFirst.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrlFirst);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtOne, imageViewOne);
                    }
                    if (iconUrlSecond.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrlSecond);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo);
                    }
                    if (iconUrlThird.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrlThird);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtThree, imageViewThree);
                    }
                    SetVisiblityForImageItems(true, true, true, false);
                }
                else if (customCategoryCount == 4)
                {
                    var iconUrlFirst =  customCategoryList[0].IconUrl;
                    var iconUrlSecond =  customCategoryList[1].IconUrl;
                    var iconUrlThird = customCategoryList[2].IconUrl;
                    var iconUrlFourth = customCategoryList[3].IconUrl;
                    if (iconUrlFirst.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrlFirst);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtOne, imageViewOne);
                    }
                    if (iconUrlSecond.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrlSecond);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo);
                    }
                    if (iconUrlThird.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrlThird);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtThree, imageViewThree);
                    }
                    if (iconUrlFourth.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewFour, imagetxtViewFour, iconUrlFourth);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imagetxtViewFour, imageViewFour);
                    }
                    SetVisiblityForImageItems(true, true, true,true);
                }
                else if (customCategoryCount > 4)
                {
                    var iconUrlFirst =  customCategoryList[0].IconUrl;
                    var iconUrlSecond =  customCategoryList[1].IconUrl;
                    var iconUrlThird = customCategoryList[2].IconUrl;
                    // Only three categories are drawn here, so the remainder counts everything
                    // from the fourth item on.
                    var remainingItemsCount = customCategoryList.Count - 3;

                    if (iconUrlFirst.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrlFirst);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtOne, imageViewOne);
                    }
                    if (iconUrlSecond.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrlSecond);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo);
                    }
                    if (iconUrlThird.IsValidString())
                    {
                        SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrlThird);
                    }
                    else
                    {
                        SetImageViewTextInsideFolders(imageTxtThree, imageViewThree);
                    }

                    // If no ApplicationInformation record is found, SetTextViewGradient changes
                    // nothing, leaving this bold typeface along with whatever text and background
                    // the view already had.
                    imagetxtViewFour.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
                    var remainingItem = "+" + remainingItemsCount.ToString();
                    var typeFace = FontFactory.GetFontBold(ItemView.Context);
                    // The fourth slot is switched to text mode here because SetTextViewGradient
                    // only styles the text view and does not touch visibility.
                    imageViewFour.Visibility = ViewStates.Gone;
                    imagetxtViewFour.Visibility = ViewStates.Visible;
                    SetTextViewGradient(imagetxtViewFour, remainingItem, typeFace);
                    SetVisiblityForImageItems(true, true, true, true);
                  
                }

            }
            else
            {
                SetVisiblityForImageItems(false, false, false, false);
            }
        }

        /// <summary>
        /// Sets each slot's parent frame to Visible or Gone; Gone takes the frame out of layout, so
        /// the shown slots close up.
        /// </summary>
        void SetVisiblityForImageItems(bool showOne, bool showTwo, bool showThree, bool showFour)
        {
            parentImageOne.Visibility = showOne ? ViewStates.Visible : ViewStates.Gone;
            parentImageTwo.Visibility = showTwo ? ViewStates.Visible : ViewStates.Gone;
            parentImageThree.Visibility = showThree ? ViewStates.Visible : ViewStates.Gone;
            parentImageFour.Visibility = showFour ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Puts a slot into glyph mode: the glyph is drawn with FontFactory's FontAwesome typeface
        /// in the app's colors, the text view is shown and the image view hidden. BindText passes
        /// its own text to override the default glyph code.
        /// </summary>
        private void SetImageViewTextInsideFolders(Android.Widget.TextView imageTextView,Android.Widget.ImageView imageView, string text = "\uF05A")
        {
            var typeFace = FontFactory.GetFontAwesome(ItemView.Context);
            SetTextViewGradient(imageTextView, text, typeFace);
            imageTextView.Visibility = ViewStates.Visible;
            imageView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Styles a text view as a rounded badge in the app's top-navigation colors. The
        /// ApplicationInformation record is read from the database on every call by blocking on
        /// Result; when it is null, the view is left unchanged, text included.
        /// </summary>
        void SetTextViewGradient(Android.Widget.TextView imageTextView, String text, Typeface typeface) {
            var _applicationDetails = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
            if (_applicationDetails != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                // A corner radius of 100 pixels is more than half the height of a small view, so
                // the rectangle draws as a pill or circle.
                gd.SetCornerRadius(100);
                gd.SetColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                gd.SetStroke(1, Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                

                imageTextView.Text = text;
                // The plain background color set here is replaced by the drawable assigned at the
                // end of this method.
                imageTextView.SetBackgroundColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                imageTextView.SetTextColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                imageTextView.SetTypeface(typeface, TypefaceStyle.Normal);
                // When Util.IsColorDark reports the background color as not dark, fill and stroke
                // switch to the foreground color and the text to the background color. With a dark
                // background, the badge keeps the background fill and foreground text set above.
                if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor)))
                {
                    gd.SetColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                    gd.SetStroke(1, Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavForegroundColor));
                    imageTextView.SetTextColor(Android.Graphics.Color.ParseColor(_applicationDetails.colorProfile.TopNavBackgroundColor));
                }
                // Background is assigned last, so it takes whichever fill and stroke the branch
                // above left on the drawable.
                imageTextView.Background = gd;
            }
        }
    }
}
