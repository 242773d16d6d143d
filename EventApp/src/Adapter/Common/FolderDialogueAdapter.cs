/*
 * RecyclerView adapter for dialogue folders. Its list starts empty and is replaced whole by
 * updateList, which redraws every row. Holders are created with their tap wiring and rebound with
 * text only.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Models;

namespace EventApp.Adapter.Common
{
    /// <summary>
    /// Dialogue folders as rows: the folder's name and how many items it holds. A tap reports the
    /// row's position.
    /// </summary>
    public class FolderDialogueAdapter : RecyclerView.Adapter
    {
        private List<DialogueItemModel> items = new List<DialogueItemModel>();

        public event EventHandler<int> ItemClick;

        public void updateList(List<DialogueItemModel> list)
        {
            // A null list becomes an empty one, so ItemCount and binding never dereference null.
            // The passed list is kept by reference, not copied.
            items = list ?? new List<DialogueItemModel>();
            NotifyDataSetChanged();
        }

        public override int ItemCount => items.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new FolderHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dialogue_folder_item, parent, false));
            // The position is read when tapped, so it matches the row after recycling.
            holder.ItemView.Click += (sender, e) => ItemClick?.Invoke(this, holder.AdapterPosition);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (FolderHolder)viewHolder;
            holder.Title.Text = items[position].Title;
            // Shows the count in parentheses: three sub-items give "(3)".
            holder.Count.Text = "(" + items[position].SubItemsCount + ")";
            holder.ItemView.ContentDescription = items[position].Title;
        }

        private class FolderHolder : RecyclerView.ViewHolder
        {
            public TextView Title, Count;

            public FolderHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.FolderTitle);
                Count = itemView.FindViewById<TextView>(Resource.Id.FolderCount);
            }
        }
    }
}
