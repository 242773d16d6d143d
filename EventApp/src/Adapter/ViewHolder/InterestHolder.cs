/*
 * Binds one interest row: a checkbox showing the interest's title and selection state, with its
 * tint chosen by that state. A click on the row's container, not only on the checkbox, reports the
 * holder's position to the listener.
 */
using System;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using RenleDex.Standard.Model;
using static RenleDex.Standard.Util.Enums;


namespace EventApp.Adapter.ViewHolder
{
    public class InterestHolder : RecyclerView.ViewHolder
    {
        public ConstraintLayout ContainerLayout { get; internal set; }
        public Android.Widget.CheckBox CheckBox { get; internal set; }
        public InterestHolder(View itemview, Action<int> listener) : base(itemview)
        {
            ContainerLayout = itemview.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.cnsrinterestMain);
            CheckBox = itemview.FindViewById<Android.Widget.CheckBox>(Resource.Id.checkInterests);
            ContainerLayout.Click += (sender, e) => listener(Position);
        }

        public void BindText(InterestBaseClass items)
        {
            CheckBox.Text = items.InterestsTitle;
            // Both the checked state and the tint are set on every bind, so a recycled row never
            // keeps a previous interest's look.
            CheckBox.Checked = items.Selected;
            if (items.Selected)
            {
               
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.colorInterest);
            }
            else
            {
              
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.colorControlNormal);
            }
        }
    }
}
