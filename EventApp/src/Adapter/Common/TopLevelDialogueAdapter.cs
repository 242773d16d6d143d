/*
 * RecyclerView adapter for dialogue items. Its list starts empty and is replaced whole by
 * updateList, which redraws every row. Holders are made once with the tap wired, and each bind
 * rewrites every field so recycled rows carry nothing over.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp.Adapter.Common
{
    /// <summary>
    /// Dialogue items as rows: title, how long ago it was published, and whether it is new (unread)
    /// or answered. A tap reports the row's position.
    /// </summary>
    public class TopLevelDialogueAdapter : RecyclerView.Adapter
    {
        private List<DialogueItemModel> items = new List<DialogueItemModel>();

        public event EventHandler<int> ItemClick;

        public void updateList(List<DialogueItemModel> list)
        {
            // Null becomes an empty list so ItemCount stays valid. The given list is kept without
            // a copy.
            items = list ?? new List<DialogueItemModel>();
            NotifyDataSetChanged();
        }

        public override int ItemCount => items.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new ItemHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dialogue_list_item, parent, false));
            // AdapterPosition is read at tap time, so the reported row is the one the holder shows
            // then.
            holder.ItemView.Click += (sender, e) => ItemClick?.Invoke(this, holder.AdapterPosition);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (ItemHolder)viewHolder;
            var item = items[position];
            holder.Title.Text = item.Title;
            holder.Time.Text = item.PublishedTime;
            // Screen readers speak SpeakableText for the time, while the visible text stays
            // PublishedTime.
            holder.Time.ContentDescription = item.SpeakableText;
            // Answered takes priority over read state: an answered item shows Answered even if
            // unread. An unanswered read item shows nothing, and an unanswered unread item shows
            // the new label.
            holder.State.Text = item.IsAnswered ? holder.ItemView.Context.GetString(Resource.String.Answered) : item.IsRead ? string.Empty : holder.ItemView.Context.GetString(Resource.String.di_list_new);
            holder.ItemView.ContentDescription = item.Title;
        }

        private class ItemHolder : RecyclerView.ViewHolder
        {
            public TextView Title, Time, State;

            public ItemHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.ItemTitle);
                Time = itemView.FindViewById<TextView>(Resource.Id.ItemTime);
                State = itemView.FindViewById<TextView>(Resource.Id.ItemState);
            }
        }
    }
}
