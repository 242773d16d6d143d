/*
 * Header row in a program list that shows a ProgramItemVM's title in a bold FontFactory typeface
 * and has no click handling.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using RecyclerWithExpandableView.Model;

namespace EventApp.Adapter.ViewHolder
{
    class ProgramHeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView headertxtView;
        public ProgramHeaderViewHolder(View view) : base(view)
        {
            headertxtView= view.FindViewById<TextView>(Resource.Id.ProgramItemheadertxtView);
        }

        /// <summary>
        /// The typeface is set again on every bind, together with the title text.
        /// </summary>
        public void BindText(ProgramItemVM programItemVM)
        {
            headertxtView.SetTypeface(FontFactory.GetFontBold(ItemView.Context), Android.Graphics.TypefaceStyle.Normal);
            headertxtView.Text = programItemVM.title;
           
        }
    }
}
