/*
 * RecyclerView adapter over a list the caller hands in and keeps ownership of. The list is held by
 * reference, and the adapter never announces changes to it. Each holder is inflated once with its
 * click handler wired at creation, and rebinding rewrites only the texts.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    /// <summary>
    /// The programme items and information items a dialogue links to: title, and a programme item's
    /// start time. A tap reports the row's position.
    /// </summary>
    public class DialogueLinkedProgramOrInfoAdapter : RecyclerView.Adapter
    {
        private readonly List<DialogueLinkedItemModel> items;

        public event EventHandler<int> ItemClick;

        public DialogueLinkedProgramOrInfoAdapter(List<DialogueLinkedItemModel> items)
        {
            this.items = items;
        }

        public override int ItemCount => items.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new LinkedHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dialogue_linked_item, parent, false));
            // Reads AdapterPosition at tap time rather than capturing the bind position, so a
            // recycled holder reports the row it shows now. It can be -1 while the row is being
            // removed or laid out.
            holder.ItemView.Click += (sender, e) => ItemClick?.Invoke(this, holder.AdapterPosition);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (LinkedHolder)viewHolder;
            var item = items[position];
            holder.Title.Text = item.Title;
            // Only Program entries that have a start date show a time. All others get an empty
            // string, so a recycled row never keeps an earlier time.
            holder.Time.Text = item.EntityType == EntityType.Program && item.StartDate.HasValue
                ? DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(true, item.StartDate.Value)
                : string.Empty;
            holder.ItemView.ContentDescription = item.Title;
        }

        private class LinkedHolder : RecyclerView.ViewHolder
        {
            public TextView Title, Time;

            public LinkedHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.LinkedTitle);
                Time = itemView.FindViewById<TextView>(Resource.Id.LinkedTime);
            }
        }
    }
}
