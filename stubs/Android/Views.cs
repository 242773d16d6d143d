// Stands in for Android.Views: views that keep their state and fire their click events when the host
// taps them, view groups, the layout inflater that builds views from the app's layout XML, options
// menus from its menu XML, and the window. Nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public interface IViewParent
	{
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	[Flags]
	public enum SoftInput
	{
		AdjustResize = 0x10,
	}

	[Flags]
	public enum SystemUiFlags
	{
		Visible = 0,
		LightStatusBar = 0x2000,
	}

	public enum StatusBarVisibility
	{
		Visible = 0,
	}

	[Register("android/view/View")]
	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		/// <summary>Takes the common android: attributes of a layout element: id, visibility, enabled,
		/// background.</summary>
		public View(Context context, IAttributeSet attrs, int defStyleAttr)
			: this(context)
		{
			if (attrs == null)
				return;
			Id = ResourceTable.ViewId(attrs.GetAttributeValue(ResourceTable.AndroidNs, "id"));
			var visibility = attrs.GetAttributeValue(ResourceTable.AndroidNs, "visibility");
			Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			Enabled = attrs.GetAttributeValue(ResourceTable.AndroidNs, "enabled") != "false";
			var background = ResourceTable.Drawable(attrs.GetAttributeValue(ResourceTable.AndroidNs, "background"));
			if (background != null)
				Background = background;
		}

		protected View(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public Context Context { get; private set; }

		public virtual int Id { get; set; }

		public virtual ViewStates Visibility { get; set; }

		public virtual bool Enabled { get; set; } = true;

		public virtual Drawable Background { get; set; }

		public IViewParent Parent { get; internal set; }

		public StatusBarVisibility SystemUiVisibility { get; set; }

		/// <summary>Windows have no tokens on the host.</summary>
		public Android.OS.IBinder WindowToken => null;

		/// <summary>What a stand-in view of another library shows besides its type, id and text (such as a
		/// map's markers); the host prints it.</summary>
		internal string HostState { get; set; }

		/// <summary>The view of a fragment, which fills its container and covers what is beneath it.</summary>
		internal bool IsFragmentView { get; set; }

		internal bool ShowsFragment => IsFragmentView || this is ViewGroup group && Enumerable.Range(0, group.ChildCount).Any(i => group.GetChildAt(i).Visibility == ViewStates.Visible && group.GetChildAt(i).ShowsFragment);

		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

		public void SetBackgroundResource(int resid) => Background = Context.Resources.GetDrawable(resid);

		public string ContentDescription { get; set; }

		public float Alpha { get; set; } = 1;

		public float Elevation { get; set; }

		public bool VerticalScrollBarEnabled { get; set; }

		public bool HorizontalScrollBarEnabled { get; set; }

		ViewTreeObserver viewTreeObserver;

		public ViewTreeObserver ViewTreeObserver => viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver());

		/// <summary>No accessibility service listens off a device.</summary>
		public void SendAccessibilityEvent(Accessibility.EventTypes eventType)
		{
		}

		public void SetCameraDistance(float distance)
		{
		}

		public void ClearFocus()
		{
		}

		/// <summary>Nothing is laid out, so no view has more to scroll to.</summary>
		public virtual bool CanScrollVertically(int direction) => false;

		public event EventHandler Click;

		public bool HasOnClickListeners => Click != null;

		public virtual bool PerformClick()
		{
			if (Click == null)
				return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public View FindViewById(int id) => id == 0 ? null : FindViewTraversal(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		protected virtual void OnFinishInflate()
		{
		}

		internal void FinishInflate() => OnFinishInflate();
	}

	[Register("android/view/ViewGroup")]
	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context)
			: base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public int ChildCount => children.Count;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public int IndexOfChild(View child) => children.IndexOf(child);

		public virtual void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			children.Insert(index < 0 ? children.Count : index, child);
			child.Parent = this;
		}

		public virtual void RemoveView(View view)
		{
			if (children.Remove(view))
				view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in children)
				child.Parent = null;
			children.Clear();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Touches are not dispatched: the request is kept.</summary>
		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => DisallowIntercept = disallowIntercept;

		internal bool DisallowIntercept { get; private set; }

		/// <summary>Whether the child is on screen (a pager shows only its current page).</summary>
		internal virtual bool IsChildShown(View child) => true;
	}

	public class InflateException : Exception
	{
		public InflateException(string message, Exception inner = null)
			: base(message, inner)
		{
		}
	}

	/// <summary>Builds views from the layout XML embedded in the app assembly. For each element it asks,
	/// in turn, its Factory (a binding layer's hook), the activity that it inflates for
	/// (Activity.OnCreateView), and then CreateView, which finds the view type by the element name and
	/// calls its (Context, IAttributeSet) constructor with all the element's attributes.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

		protected internal LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public IFactory Factory { get; set; }

		public interface IFactory
		{
			View OnCreateView(string name, Context context, IAttributeSet attrs);
		}

		public static LayoutInflater From(Context context) => context is Activity activity ? activity.LayoutInflater : new LayoutInflater(context);

		public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext) { Factory = Factory };

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Create(ResourceTable.Xml(resource));
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}

		View Create(XElement element)
		{
			var attrs = new XmlAttributeSet(element);
			var name = element.Name.LocalName;
			var view = Factory?.OnCreateView(name, Context, attrs) ?? (Context as IFactory)?.OnCreateView(name, Context, attrs) ?? CreateView(name, null, attrs);
			foreach (var child in element.Elements())
				((view as ViewGroup) ?? throw new InflateException(name + " cannot hold child views")).AddView(Create(child));
			view.FinishInflate();
			return view;
		}

		public View CreateView(string name, string prefix, IAttributeSet attrs)
		{
			var type = FindType((prefix ?? "") + name) ?? throw new InflateException("Error inflating class " + name);
			try
			{
				return (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
					? Activator.CreateInstance(type, Context, attrs)
					: Activator.CreateInstance(type, Context));
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>A plain name is an Android.Widget, Android.Webkit or Android.Views type; a dotted
		/// name is matched, in every loaded assembly and those the app references, against a view type's
		/// [Register] name, its lower-cased-namespace Java name, or its C# full name.</summary>
		static Type FindType(string name)
		{
			if (!name.Contains('.'))
				return new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." }
					.Select(p => typeof(View).Assembly.GetType(p + name)).FirstOrDefault(t => t != null);
			lock (types)
			{
				if (types.TryGetValue(name, out var type))
					return type;
				foreach (var reference in ActivityThread.AppAssembly?.GetReferencedAssemblies() ?? new AssemblyName[0])
					try { Assembly.Load(reference); } catch (Exception) { }
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(scanned.Add))
				{
					Type[] all;
					try { all = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
					foreach (var t in all.Where(t => t != null && typeof(View).IsAssignableFrom(t)))
					{
						var register = t.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.');
						foreach (var key in new[] { register, t.FullName, t.Namespace?.ToLowerInvariant() + "." + t.Name })
							if (key != null && !types.ContainsKey(key))
								types[key] = t;
					}
				}
				return types.TryGetValue(name, out type) ? type : null;
			}
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public interface IMenu
	{
		int Size();
		IMenuItem GetItem(int index);
		IMenuItem FindItem(int id);
		void Clear();
	}

	sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public string Title { get; set; }
		public bool Visible { get; set; } = true;
	}

	sealed class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public int Size() => Items.Count;

		public IMenuItem GetItem(int index) => Items[index];

		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

		public void Clear() => Items.Clear();
	}

	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context)
		{
		}

		/// <summary>Adds the items of a menu resource (also those inside groups).</summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			foreach (var item in ResourceTable.Xml(menuRes).Descendants("item"))
				((Menu)menu).Items.Add(new MenuItem
				{
					ItemId = ResourceTable.ViewId((string)item.Attribute(XName.Get("id", ResourceTable.AndroidNs))),
					Title = ResourceTable.Text((string)item.Attribute(XName.Get("title", ResourceTable.AndroidNs))),
					Visible = (string)item.Attribute(XName.Get("visible", ResourceTable.AndroidNs)) != "false",
				});
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
	}

	public class Window : Java.Lang.Object
	{
		internal WindowManagerFlags Flags { get; private set; }

		internal Color StatusBarColor { get; private set; }

		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

		public void SetStatusBarColor(Color color) => StatusBarColor = color;

		public View DecorView { get; } = new View((Context)null);
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0,
	}

	/// <summary>There is no soft keyboard on the host: it is never shown, so hiding it is done.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
	}
}
