// Stands in for AndroidX RecyclerView: the list creates a view holder per item through its adapter
// (reusing the holders of the same view type) and binds it; the linear layout manager counts every
// item as on screen (nothing is drawn); an ItemTouchHelper attached to the list lets the host drag an
// item from one position to another, one OnMove per step, as a finger moves it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
	[Register("androidx/recyclerview/widget/RecyclerView")]
	public class RecyclerView : ViewGroup
	{
		readonly List<ViewHolder> holders = new List<ViewHolder>();
		// The distance a touch moves before it counts as a drag (reached by reflection by apps).
		int mTouchSlop = 8;
		Adapter adapter;
		bool layoutPending;

		public RecyclerView(Context context)
			: this(context, null)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public bool HasFixedSize { get; set; }

		internal ItemTouchHelper TouchHelper { get; set; }

		public Adapter GetAdapter() => adapter;

		public void SetAdapter(Adapter value)
		{
			if (adapter != null)
				adapter.Lists.Remove(this);
			adapter = value;
			adapter?.Lists.Add(this);
			holders.Clear();
			RemoveAllViews();
			RequestItemLayout();
		}

		public void SetLayoutManager(LayoutManager manager)
		{
			if (manager != null)
				manager.List = this;
		}

		public void SetItemViewCacheSize(int size)
		{
		}

		public void ScrollToPosition(int position)
		{
		}

		public void SmoothScrollToPosition(int position)
		{
		}

		internal void RequestItemLayout()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			ActivityThread.Post(LayoutItems);
		}

		/// <summary>One holder per item, in order; a holder of the same view type is bound again.</summary>
		void LayoutItems()
		{
			layoutPending = false;
			var old = holders.ToList();
			holders.Clear();
			RemoveAllViews();
			for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
			{
				var type = adapter.GetItemViewType(i);
				var holder = old.FirstOrDefault(h => h.ItemViewType == type) ?? adapter.OnCreateViewHolder(this, type);
				old.Remove(holder);
				holder.ItemViewType = type;
				holder.Position = i;
				adapter.OnBindViewHolder(holder, i);
				(holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
				AddView(holder.ItemView);
				holders.Add(holder);
			}
		}

		internal ViewHolder HolderAt(int position) => holders.FirstOrDefault(h => h.Position == position);

		/// <summary>The host's drag: the item at from is moved to to, a step at a time, while the
		/// attached touch helper's callback allows the move.</summary>
		internal bool Drag(int from, int to)
		{
			var callback = TouchHelper?.DragCallback;
			var holder = HolderAt(from);
			if (callback == null || holder == null || HolderAt(to) == null || (callback.GetMovementFlags(this, holder) & 0xff00) == 0)
				return false;
			for (int at = from; at != to; at += Math.Sign(to - from))
			{
				var target = HolderAt(at + Math.Sign(to - from));
				if (!callback.OnMove(this, HolderAt(at), target))
					return false;
				var moved = HolderAt(at);
				target.Position = at;
				moved.Position = at + Math.Sign(to - from);
			}
			callback.ClearView(this, holder);
			return true;
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> Lists = new List<RecyclerView>();

			public abstract int ItemCount { get; }

			public virtual int GetItemViewType(int position) => 0;

			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public void NotifyDataSetChanged() => Lists.ForEach(l => l.RequestItemLayout());

			public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView;
			}

			public View ItemView { get; }

			public int Position { get; internal set; }

			public int AdapterPosition => Position;

			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView List { get; set; }

			public int ChildCount => List?.ChildCount ?? 0;

			public int ItemCount => List?.GetAdapter()?.ItemCount ?? 0;
		}
	}

	/// <summary>Every item counts as laid out on screen.</summary>
	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context)
		{
		}

		public int FindFirstVisibleItemPosition() => ItemCount == 0 ? -1 : 0;

		public int FindLastVisibleItemPosition() => ItemCount - 1;
	}

	public class ItemTouchHelper : Java.Lang.Object
	{
		public const int Up = 1, Down = 2;
		RecyclerView list;

		public ItemTouchHelper(Callback callback)
		{
			DragCallback = callback;
		}

		internal Callback DragCallback { get; }

		/// <summary>Null detaches the helper: the list no longer takes drags.</summary>
		public void AttachToRecyclerView(RecyclerView recyclerView)
		{
			if (list != null && list.TouchHelper == this)
				list.TouchHelper = null;
			list = recyclerView;
			if (list != null)
				list.TouchHelper = this;
		}

		public abstract class Callback : Java.Lang.Object
		{
			/// <summary>Drag directions in the second byte, swipe directions in the first.</summary>
			public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (dragFlags << 8) | swipeFlags;

			public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

			public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

			public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

			public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
			{
			}
		}
	}
}
