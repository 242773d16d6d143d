/*
 * Binds one option row in a ranking list: its title, a rank starting at 1 taken from the row's
 * list position, and enabled or disabled colors and elevation. The rank is written back into the
 * NotificationOption, so the model's NotificationItemGivenRank follows the row's position each
 * time the row is bound.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using EventApp.HelperClasses;
using RenleDex.Standard.Model;

using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using Android.Content.Res;

namespace EventApp.Adapter.ViewHolder
{
    public class RankingDialogListingHolder : RecyclerView.ViewHolder
    {
        public CardView CardView { get; internal set; }
        public ConstraintLayout ConstraintLayoutCardView { get; internal set; }

        public TextView SwapTextView { get; internal set; }
        public TextView NumberTextView { get; internal set; }
        public TextView TitleTextView { get; internal set; }

        // The card's elevation from its layout, which an enabled card gets back.
        private readonly float EnabledElevation;

        public RankingDialogListingHolder(View itemView) : base(itemView)
        {
            ConstraintLayoutCardView = itemView.FindViewById<ConstraintLayout>(Resource.Id.ConstraintLayoutCardView);
            CardView = itemView.FindViewById<CardView>(Resource.Id.CardView);
            SwapTextView = itemView.FindViewById<TextView>(Resource.Id.SwapTextView);
            NumberTextView = itemView.FindViewById<TextView>(Resource.Id.NumberTextView);
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.TitleTextView);
            // Read before any bind changes the elevation.
            EnabledElevation = CardView.Elevation;

            // The drag-handle glyph is set once here, drawn in the icon font set next, and stays
            // the same across binds.
            SwapTextView.Text = "\uF0C9";
            SwapTextView.SetTypeface(FontFactory.GetFontAwesome(itemView.Context), TypefaceStyle.Normal);
        }

        public void BindText(NotificationOption notificationOptions, bool isCardEnabled, int position)
        {
            TitleTextView.Text = notificationOptions.Text;
            // For example, the row at position 0 gets rank 1 and shows "1".
            notificationOptions.NotificationItemGivenRank = position + 1; //Rank cannot be zero
            NumberTextView.Text = notificationOptions.NotificationItemGivenRank.ToString();
            // The background is reset on every bind, so a reused row does not keep another
            // background.
            ConstraintLayoutCardView.SetBackgroundResource(Resource.Color.ranking_dialog_item_background);
            // Enabled rows use the secondary color for text and grey for the handle; disabled rows
            // dim all three views to the light primary color.
            if (isCardEnabled)
            {
                TitleTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.secondaryColor));
                NumberTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.secondaryColor));
                SwapTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.grey));
                CardView.Elevation = EnabledElevation;
            }
            else if (!isCardEnabled)
            {
                TitleTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.primaryColorLight));
                NumberTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.primaryColorLight));
                SwapTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.primaryColorLight));
                // A disabled card is raised; an enabled one gets its layout's elevation back.
                CardView.Elevation = 4;
            }
            // Accessibility services announce the card by its title.
            CardView.ContentDescription = TitleTextView.Text;
        }
    }

}
