// Stands in for AndroidX ViewPager2 with its fragment adapter and for Material's bottom sheet dialog
// fragment. The pager shows its current page: the adapter's fragment for that position, made when the
// page is first shown and added to the hosting fragment's child fragments; the page shown is resumed,
// the pages shown before stay started (as the pager keeps them), so a page shown again is resumed
// again.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager2.Widget
{
	[Register("androidx/viewpager2/widget/ViewPager2")]
	public class ViewPager2 : ViewGroup
	{
		// The pager's inner list (reached by reflection, as apps do for its touch slop).
		readonly global::AndroidX.RecyclerView.Widget.RecyclerView mRecyclerView;
		global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter;
		bool showPending;

		public ViewPager2(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			mRecyclerView = new global::AndroidX.RecyclerView.Widget.RecyclerView(context);
		}

		public global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
		{
			get => adapter;
			set
			{
				adapter = value;
				Show();
			}
		}

		public bool UserInputEnabled { get; set; } = true;

		public int CurrentItem { get; private set; }

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			CurrentItem = System.Math.Max(0, System.Math.Min(item, (adapter?.ItemCount ?? 1) - 1));
			Show();
		}

		/// <summary>The page is laid out on the UI thread's next turn, as after a layout pass.</summary>
		void Show()
		{
			if (showPending || !(adapter is Adapter.FragmentStateAdapter pages))
				return;
			showPending = true;
			ActivityThread.Post(() =>
			{
				showPending = false;
				pages.Show(this, CurrentItem);
			});
		}

		internal View Current { get; set; }

		internal override bool IsChildShown(View child) => child == Current;
	}
}

namespace AndroidX.ViewPager2.Adapter
{
	public abstract class FragmentStateAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter
	{
		readonly Android.Support.V4.App.FragmentManager manager;
		readonly Dictionary<int, Android.Support.V4.App.Fragment> pages = new Dictionary<int, Android.Support.V4.App.Fragment>();

		protected FragmentStateAdapter(Android.Support.V4.App.Fragment fragment)
		{
			manager = fragment.ChildFragmentManager;
		}

		public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);

		public sealed override global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => null;

		public sealed override void OnBindViewHolder(global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
		{
		}

		internal void Show(Widget.ViewPager2 pager, int position)
		{
			if (position < 0 || position >= ItemCount)
				return;
			foreach (var page in pages)
				if (page.Key != position)
					manager.SetMaxLifecycle(page.Value, Android.Support.V4.App.FragmentManager.Started);
			if (!pages.TryGetValue(position, out var fragment))
			{
				pages[position] = fragment = CreateFragment(position);
				fragment.MaxState = Android.Support.V4.App.FragmentManager.Resumed;
				manager.BeginTransaction().Add(pager.Id, fragment, "f" + position).CommitNow();
			}
			else
				manager.SetMaxLifecycle(fragment, Android.Support.V4.App.FragmentManager.Resumed);
			pager.Current = fragment.View;
		}
	}
}

namespace Google.Android.Material.BottomSheet
{
	[Register("com/google/android/material/bottomsheet/BottomSheetDialogFragment")]
	public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
	{
	}
}
