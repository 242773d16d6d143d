/*
 * Lets the rows of a ranking be dragged up and down below a fixed header row. Row n of the adapter
 * stands for options[n - 1]. ItemTouchHelper asks for the flags, calls OnMove for each step of a
 * drag, and calls ClearView at the drop. The list passed in is reordered in place.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    /// <summary>
    /// Lets the options of a ranking be dragged up and down (the header stays first); the options
    /// list follows each move, and the ranks are shown again when the drag ends.
    /// </summary>
    public class ItemMoveCallback : ItemTouchHelper.Callback
    {
        private readonly RankingDialogueAdapter adapter;
        private readonly List<NotificationOption> options;

        public ItemMoveCallback(RankingDialogueAdapter adapter, List<NotificationOption> options)
        {
            this.adapter = adapter;
            this.options = options;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // The header at position 0 gets no flags, so it cannot be dragged; swipe flags are 0.
            return viewHolder.AdapterPosition == 0 ? 0 : MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Removing the header offset turns adapter positions into list indexes, e.g. dragging
            // row 3 onto row 1 moves options[2] to index 0.
            int from = viewHolder.AdapterPosition - 1, to = target.AdapterPosition - 1;
            // Refusing a move onto the header keeps it first.
            if (from < 0 || to < 0)
            {
                return false;
            }
            var option = options[from];
            options.RemoveAt(from);
            options.Insert(to, option);
            adapter.NotifyItemMoved(from + 1, to + 1);
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }

        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);
            // Every row is redrawn after the drop so each shows its new rank.
            adapter.NotifyDataSetChanged();
        }
    }
}
