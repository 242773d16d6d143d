// Stands in for the Android Support library (v4 fragments, pager, pull-to-refresh, resources compat; v7
// app compat activity, action bar, toolbar, image view) and the Design library's TabLayout. Fragments
// follow their activity's lifecycle through the fragment manager; the pager creates its current page
// and the pages beside it through its adapter and shows the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	[Register("android/support/v4/app/Fragment")]
	public class Fragment : Java.Lang.Object
	{
		internal int State, ContainerId, MaxState = FragmentManager.Resumed;
		internal FragmentManager Manager, Children;

		public Fragment()
		{
		}

		public FragmentActivity Activity { get; internal set; }

		public Context Context => Activity;

		public Resources Resources => Activity.Resources;

		public Views.View View { get; internal set; }

		public Bundle Arguments { get; set; }

		public string Tag { get; internal set; }

		public int Id => ContainerId;

		public FragmentManager FragmentManager => Manager;

		/// <summary>The fragments inside this one (such as a pager's pages) follow its lifecycle.</summary>
		public FragmentManager ChildFragmentManager => Children ?? (Children = new FragmentManager(Activity, this));

		public Fragment ParentFragment { get; internal set; }

		public bool IsAdded => Manager != null;

		public virtual bool UserVisibleHint { get; set; } = true;

		public string GetString(int resId) => Resources.GetString(resId);

		public void StartActivity(Intent intent) => Activity.StartActivity(intent);

		public virtual void OnAttach(Context context)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(Views.View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		/// <summary>
		/// This stub's FragmentManager never calls this, unlike Android, which calls it before a
		/// fragment's state may be lost.
		/// </summary>
		public virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public class SavedState : Java.Lang.Object
		{
		}
	}

	/// <summary>Holds an activity's fragments and moves each one to the activity's state: created
	/// (attach, create), view created (its view made and put in its container), started, resumed.</summary>
	public class FragmentManager : Java.Lang.Object
	{
		internal const int ViewCreated = 2, Started = 3, Resumed = 4;
		readonly FragmentActivity host;
		readonly Fragment parent;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<List<(bool Add, Fragment Fragment)>> backStack = new List<List<(bool, Fragment)>>();
		int state;

		internal FragmentManager(FragmentActivity host, Fragment parent = null)
		{
			this.host = host;
			this.parent = parent;
		}

		public IList<Fragment> Fragments => added.ToList();

		public int BackStackEntryCount => backStack.Count;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id);

		public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

		public void PopBackStack() => ActivityThread.Post(() => PopBackStackImmediate());

		public bool PopBackStackImmediate()
		{
			if (backStack.Count == 0)
				return false;
			var ops = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			foreach (var op in Enumerable.Reverse(ops))
				Apply(!op.Add, op.Fragment);
			return true;
		}

		internal void Execute(List<(bool Add, Fragment Fragment)> ops)
		{
			foreach (var op in ops)
				Apply(op.Add, op.Fragment);
		}

		internal void PushBackStack(List<(bool Add, Fragment Fragment)> ops) => backStack.Add(ops);

		void Apply(bool add, Fragment fragment)
		{
			if (add)
			{
				// A fragment that is already added is added again here, and then appears twice in
				// the list; Android throws IllegalStateException for a fragment that is already
				// added.
				added.Add(fragment);
				MoveTo(fragment, Math.Min(state, fragment.MaxState));
			}
			else
			{
				MoveTo(fragment, 0);
				added.Remove(fragment);
			}
		}

		internal List<Fragment> InContainer(int containerId) => added.Where(f => f.ContainerId == containerId).ToList();

		internal void Dispatch(int newState)
		{
			state = newState;
			foreach (var fragment in added.ToList())
				MoveTo(fragment, Math.Min(newState, fragment.MaxState));
		}

		/// <summary>The furthest state the fragment may reach (a pager keeps its pages that are not
		/// shown started, not resumed).</summary>
		internal void SetMaxLifecycle(Fragment fragment, int maxState)
		{
			fragment.MaxState = maxState;
			if (added.Contains(fragment))
				MoveTo(fragment, Math.Min(state, maxState));
		}

		void MoveTo(Fragment f, int target)
		{
			while (f.State != target)
			{
				if (target > f.State)
				{
					f.State++;
					switch (f.State)
					{
						case 1:
							f.Manager = this;
							f.ParentFragment = parent;
							f.Activity = host;
							f.OnAttach(host);
							// This stub always passes null for savedInstanceState, here and in
							// OnCreateView, OnViewCreated and OnActivityCreated, whereas Android
							// passes the saved bundle to a restored fragment.
							f.OnCreate(null);
							break;
						case ViewCreated:
							// When no view has the container id, container is null and the
							// fragment's view is made but never attached. Android throws
							// IllegalArgumentException ("No view found for id") in that case.
							var container = f.ContainerId == 0 ? null : parent != null ? parent.View?.FindViewById<ViewGroup>(f.ContainerId) : host.FindViewById<ViewGroup>(f.ContainerId);
							f.View = f.OnCreateView(host.LayoutInflater, container, null);
							if (f.View != null)
							{
								f.View.IsFragmentView = true;
								if (container != null && f.View.Parent == null)
									container.AddView(f.View);
								f.OnViewCreated(f.View, null);
							}
							f.OnActivityCreated(null);
							break;
						case Started:
							f.OnStart();
							break;
						case Resumed:
							f.OnResume();
							break;
					}
					f.Children?.Dispatch(f.State);
				}
				else
				{
					f.Children?.Dispatch(f.State - 1);
					switch (f.State--)
					{
						case Resumed:
							f.OnPause();
							break;
						case Started:
							f.OnStop();
							break;
						case ViewCreated:
							f.OnDestroyView();
							(f.View?.Parent as ViewGroup)?.RemoveView(f.View);
							f.View = null;
							break;
						default:
							f.OnDestroy();
							f.OnDetach();
							f.Manager = null;
							break;
					}
				}
			}
		}
	}

	/// <summary>Adds, replaces and removes fragments; Commit runs on the UI thread's next turn, CommitNow
	/// at once. A transaction added to the back stack is undone by back.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action<List<(bool, Fragment)>>> steps = new List<Action<List<(bool, Fragment)>>>();
		bool addToBackStack;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

		public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			steps.Add(ops =>
			{
				fragment.ContainerId = containerViewId;
				fragment.Tag = tag ?? fragment.Tag;
				ops.Add((true, fragment));
			});
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			steps.Add(ops => ops.AddRange(manager.InContainer(containerViewId).Select(f => (false, f))));
			return Add(containerViewId, fragment, tag);
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			steps.Add(ops => ops.Add((false, fragment)));
			return this;
		}

		/// <summary>Animations end at once (nothing is drawn).</summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

		public FragmentTransaction AddToBackStack(string name)
		{
			// The name is ignored and only the flag is kept, so entries can't be found by name;
			// Android keeps the name for popping back to it.
			addToBackStack = true;
			return this;
		}

		public int Commit()
		{
			ActivityThread.Post(CommitNow);
			// Always returns 0, unlike Android, which returns the back stack entry's id after
			// AddToBackStack and a negative number otherwise.
			return 0;
		}

		public int CommitAllowingStateLoss() => Commit();

		/// <summary>Each step sees the fragments as the steps before it left them.</summary>
		public void CommitNow()
		{
			var all = new List<(bool, Fragment)>();
			foreach (var step in steps)
			{
				var ops = new List<(bool, Fragment)>();
				step(ops);
				manager.Execute(ops);
				all.AddRange(ops);
			}
			if (addToBackStack)
				manager.PushBackStack(all);
		}

		public void CommitNowAllowingStateLoss() => CommitNow();
	}

	[Register("android/support/v4/app/FragmentActivity")]
	public class FragmentActivity : Activity
	{
		FragmentManager fragments;

		public FragmentManager SupportFragmentManager => fragments ?? (fragments = new FragmentManager(this));

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SupportFragmentManager.Dispatch(1);
		}

		protected override void OnStart()
		{
			base.OnStart();
			SupportFragmentManager.Dispatch(FragmentManager.ViewCreated);
			SupportFragmentManager.Dispatch(FragmentManager.Started);
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
			SupportFragmentManager.Dispatch(FragmentManager.Resumed);
		}

		protected override void OnPause()
		{
			base.OnPause();
			SupportFragmentManager.Dispatch(FragmentManager.Started);
		}

		protected override void OnStop()
		{
			base.OnStop();
			SupportFragmentManager.Dispatch(FragmentManager.ViewCreated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SupportFragmentManager.Dispatch(0);
		}

		/// <summary>Back undoes the last fragment transaction on the back stack, else finishes.</summary>
		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
				base.OnBackPressed();
		}
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		public abstract int Count { get; }

		public abstract bool IsViewFromObject(Views.View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
			throw new NotSupportedException("Required method instantiateItem was not overridden");

		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
			throw new NotSupportedException("Required method destroyItem was not overridden");

		public virtual void StartUpdate(ViewGroup container)
		{
		}

		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
		}

		public virtual void FinishUpdate(ViewGroup container)
		{
		}

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

		public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);

		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in observers.ToArray())
				observer.OnChanged();
		}
	}

	/// <summary>Keeps the current page and OffscreenPageLimit pages on each side instantiated through its
	/// adapter (laid out on the UI thread's next turn after a new adapter or a data change); only the
	/// current page is on screen.</summary>
	[Register("android/support/v4/view/ViewPager")]
	public class ViewPager : ViewGroup
	{
		readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();
		readonly Observer observer;
		PagerAdapter adapter;
		int current;
		bool layoutPending;

		public ViewPager(Context context)
			: this(context, null)
		{
		}

		public ViewPager(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			observer = new Observer(this);
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		/// <summary>
		/// Values below 1 are used as they stand here, while Android raises them to 1. With 0, only
		/// the current page is kept; with -1, Populate instantiates nothing and destroys every
		/// page.
		/// </summary>
		public int OffscreenPageLimit { get; set; } = 1;

		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				if (adapter != null)
				{
					adapter.UnregisterDataSetObserver(observer);
					adapter.StartUpdate(this);
					foreach (var item in items)
						adapter.DestroyItem(this, item.Key, item.Value);
					adapter.FinishUpdate(this);
					items.Clear();
				}
				adapter = value;
				current = 0;
				adapter?.RegisterDataSetObserver(observer);
				RequestLayout();
			}
		}

		public int CurrentItem
		{
			get => current;
			set => SetCurrentItem(value, true);
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// An index out of range is ignored here, unlike Android, which clamps it. With 3
			// pages, SetCurrentItem(5, true) leaves current unchanged, where Android would select
			// page 2. smoothScroll is unused.
			if (adapter == null || item < 0 || item >= adapter.Count || item == current)
				return;
			current = item;
			Populate();
			PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
		}

		void RequestLayout()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			ActivityThread.Post(() =>
			{
				layoutPending = false;
				Populate();
			});
		}

		void Populate()
		{
			if (adapter == null)
				return;
			var count = adapter.Count;
			current = Math.Max(0, Math.Min(current, count - 1));
			adapter.StartUpdate(this);
			foreach (var item in items.Where(i => Math.Abs(i.Key - current) > OffscreenPageLimit || i.Key >= count).ToList())
			{
				adapter.DestroyItem(this, item.Key, item.Value);
				items.Remove(item.Key);
			}
			for (int i = Math.Max(0, current - OffscreenPageLimit); i <= Math.Min(count - 1, current + OffscreenPageLimit); i++)
				if (!items.ContainsKey(i))
					items[i] = adapter.InstantiateItem(this, i);
			if (items.TryGetValue(current, out var primary))
				adapter.SetPrimaryItem(this, current, primary);
			adapter.FinishUpdate(this);
		}

		internal override bool IsChildShown(Views.View child) => adapter != null && items.TryGetValue(current, out var item) && adapter.IsViewFromObject(child, item);

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		sealed class Observer : DataSetObserver
		{
			readonly ViewPager pager;

			public Observer(ViewPager pager)
			{
				this.pager = pager;
			}

			public override void OnChanged() => pager.RequestLayout();
		}
	}
}

namespace Android.Support.V4.Widget
{
	[Register("android/support/v4/widget/SwipeRefreshLayout")]
	public class SwipeRefreshLayout : ViewGroup
	{
		IOnRefreshListener listener;

		public SwipeRefreshLayout(Context context)
			: this(context, null)
		{
		}

		public SwipeRefreshLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public bool Refreshing { get; set; }

		public event EventHandler Refresh;

		public void SetOnRefreshListener(IOnRefreshListener listener) => this.listener = listener;

		/// <summary>The user's pull: the spinner shows and the listeners run.</summary>
		internal void Pull()
		{
			Refreshing = true;
			listener?.OnRefresh();
			Refresh?.Invoke(this, EventArgs.Empty);
		}

		public interface IOnRefreshListener
		{
			void OnRefresh();
		}
	}
}

namespace Android.Support.V4.Content.Res
{
	public static class ResourcesCompat
	{
		/// <summary>
		/// The theme is ignored here, whereas ResourcesCompat uses it to resolve theme attributes
		/// in the drawable.
		/// </summary>
		public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme) => res.GetDrawable(id);
	}
}

namespace Android.Support.V7.Widget
{
	[Register("android/support/v7/widget/Toolbar")]
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context)
			: this(context, null)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public string Title { get; set; }

		internal Color? TitleTextColor { get; private set; }

		internal bool HomeAsUp { get; set; }

		internal Drawable NavigationIcon { get; set; }

		public void SetTitleTextColor(int color) => TitleTextColor = new Color(color);
	}

	[Register("android/support/v7/widget/AppCompatImageView")]
	public class AppCompatImageView : ImageView
	{
		public AppCompatImageView(Context context)
			: base(context)
		{
		}

		public AppCompatImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}
}

namespace Android.Support.V7.App
{
	/// <summary>The action bar that a toolbar stands for once set as the activity's support action bar.</summary>
	public class ActionBar : Java.Lang.Object
	{
		readonly V7.Widget.Toolbar toolbar;

		internal ActionBar(V7.Widget.Toolbar toolbar)
		{
			this.toolbar = toolbar;
		}

		public string Title
		{
			get => toolbar.Title;
			set => toolbar.Title = value;
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => toolbar.HomeAsUp = showHomeAsUp;

		/// <summary>
		/// Does nothing in this stub; Android's action bar shows or hides its home element.
		/// </summary>
		public void SetDisplayShowHomeEnabled(bool showHome)
		{
		}

		public void SetHomeAsUpIndicator(Drawable indicator) => toolbar.NavigationIcon = indicator;
	}

	[Register("android/support/v7/app/AppCompatActivity")]
	public class AppCompatActivity : V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		/// <summary>The toolbar takes the activity's title unless it has one.</summary>
		public void SetSupportActionBar(V7.Widget.Toolbar toolbar)
		{
			SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
			if (toolbar != null && toolbar.Title == null)
				toolbar.Title = Title;
		}
	}
}

namespace Android.Support.Design.Widget
{
	/// <summary>Tabs, one per page of the pager it is set up with (titled by the adapter); a tab tap
	/// selects its page, and a page change selects its tab.</summary>
	[Register("android/support/design/widget/TabLayout")]
	public class TabLayout : ViewGroup
	{
		readonly List<Tab> tabs = new List<Tab>();
		readonly Observer observer;
		V4.View.ViewPager pager;

		public TabLayout(Context context)
			: this(context, null)
		{
		}

		public TabLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			observer = new Observer(this);
		}

		public int TabCount => tabs.Count;

		public int SelectedTabPosition => tabs.FindIndex(t => t.IsSelected);

		internal Color? TextColor, SelectedTextColor;

		public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

		public void SetTabTextColors(int normalColor, int selectedColor)
		{
			TextColor = new Color(normalColor);
			SelectedTextColor = new Color(selectedColor);
		}

		public void SetupWithViewPager(V4.View.ViewPager viewPager)
		{
			pager = viewPager;
			pager.PageSelected += (sender, e) => Select(e.Position);
			// Only the adapter that is set at this call is observed; an adapter that is set on the
			// pager later is not followed here, whereas the Design library's TabLayout tracks
			// adapter changes.
			pager.Adapter?.RegisterDataSetObserver(observer);
			Populate();
		}

		void Populate()
		{
			RemoveAllViews();
			tabs.Clear();
			for (int i = 0; pager?.Adapter != null && i < pager.Adapter.Count; i++)
			{
				var tab = new Tab(this, i) { Text = pager.Adapter.GetPageTitle(i) };
				tabs.Add(tab);
				AddView(tab.View);
			}
			Select(pager?.CurrentItem ?? 0);
		}

		void Select(int position)
		{
			foreach (var tab in tabs)
				tab.IsSelected = tab.Position == position;
		}

		public sealed class Tab : Java.Lang.Object
		{
			readonly TabLayout parent;

			internal Tab(TabLayout parent, int position)
			{
				this.parent = parent;
				Position = position;
				View = new TabView(parent.Context, this);
			}

			internal TabView View { get; }

			public int Position { get; }

			public bool IsSelected { get; internal set; }

			public string Text
			{
				get => View.Text;
				set => View.Text = value;
			}

			internal int Icon { get; private set; }

			public Tab SetText(string text)
			{
				Text = text;
				return this;
			}

			public Tab SetIcon(int resId)
			{
				Icon = resId;
				return this;
			}

			public void Select()
			{
				if (parent.pager != null)
					parent.pager.CurrentItem = Position;
				parent.Select(Position);
			}
		}

		internal sealed class TabView : TextView
		{
			public TabView(Context context, Tab tab)
				: base(context)
			{
				Tab = tab;
				Click += (sender, e) => tab.Select();
			}

			public Tab Tab { get; }
		}

		sealed class Observer : DataSetObserver
		{
			readonly TabLayout tabs;

			public Observer(TabLayout tabs)
			{
				this.tabs = tabs;
			}

			public override void OnChanged() => tabs.Populate();
		}
	}
}
