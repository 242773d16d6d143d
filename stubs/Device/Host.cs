// The host runner's driving logic: it does the device's part for an app built on the Mono.Android
// stand-in. It loads the app, creates its Application, starts an activity, performs the user's actions
// (tap, type, back, menu, refresh) on the UI thread, waits until the app is idle, and renders the screen
// as text: each visible view's type, id and text, the options menu, the dialogs, and what the app handed
// to the outside meanwhile (toasts, intents, analytics, crashes). Tests drive it in-process.
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Device
{
	public sealed class Host : IDisposable
	{
		static long httpActive, appWork;
		static readonly object appMark = new object();

		/// <summary>Marks the app's flow: the work that the UI thread hands to the thread pool (tasks, timers,
		/// continuations) carries the mark with its execution context, so the work of the app that is running
		/// is counted, and not that of the process that hosts the device (a test host's own work).</summary>
		static readonly AsyncLocal<object> appFlow = new AsyncLocal<object>(change =>
		{
			if (change.ThreadContextChanged)
				Interlocked.Add(ref appWork, (change.CurrentValue != null ? 1 : 0) - (change.PreviousValue != null ? 1 : 0));
		});
		static MeterListener meters;

		public Host(string appAssemblyPath, string dataDir = null)
			: this(Load(appAssemblyPath), dataDir)
		{
		}

		/// <param name="dataDir">The app's data folder (files, shared preferences); by default a folder
		/// named after the app in the temp folder, kept between runs as on a device.</param>
		public Host(Assembly app, string dataDir = null)
		{
			App = app;
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "device", app.GetName().Name);
			CountHttpRequests();
			Android.Net.ConnectivityManager.Connected = true;
			ActivityThread.Start(app, DataDir);
			OnUi(() => appFlow.Value = appMark);
		}

		public Assembly App { get; }

		public string DataDir { get; }

		/// <summary>How long a step may take before the screen is shown anyway.</summary>
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

		/// <summary>How long the app must stay quiet to count as idle.</summary>
		public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(150);

		public Activity Activity => OnUi(() => ActivityThread.Top);

		/// <summary>Loads the app into the default context (so that it shares this Mono.Android), its
		/// other dependencies, managed and native (copied beside it, see Android.targets), through its deps.json.</summary>
		static Assembly Load(string path)
		{
			path = Path.GetFullPath(path);
			var resolver = new AssemblyDependencyResolver(path);
			AssemblyLoadContext.Default.Resolving += (context, name) => resolver.ResolveAssemblyToPath(name) is string file ? context.LoadFromAssemblyPath(file) : null;
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => resolver.ResolveUnmanagedDllToPath(name) is string file ? NativeLibrary.Load(file) : IntPtr.Zero;
			return AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
		}

		static void CountHttpRequests()
		{
			if (meters != null)
				return;
			meters = new MeterListener
			{
				InstrumentPublished = (instrument, listener) =>
				{
					if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
						listener.EnableMeasurementEvents(instrument);
				},
			};
			meters.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref httpActive, value));
			meters.Start();
		}

		/// <summary>Creates the Application and starts the named activity (class name), else the
		/// MainLauncher one, with the extras as strings; returns the first screen.</summary>
		public string Start(string activity = null, IDictionary<string, string> extras = null)
		{
			var types = App.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			var type = activity == null
				? types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true) ?? throw new ArgumentException("The app has no MainLauncher activity")
				: types.FirstOrDefault(t => t.Name == activity || t.FullName == activity) ?? throw new ArgumentException("No activity " + activity);
			var intent = new Intent(null, type).AddFlags(ActivityFlags.NewTask);
			foreach (var extra in extras ?? new Dictionary<string, string>())
				intent.PutExtra(extra.Key, extra.Value);
			return Step(AsApp(() =>
			{
				ActivityThread.CreateApplication();
				Application.Context.StartActivity(intent);
				return null;
			}));
		}

		/// <summary>Shows the app's dialog fragment of that class name over the started activity (as the
		/// screen that would open it does); returns the screen.</summary>
		public string ShowDialog(string name) => Step(AsApp(() =>
		{
			var type = App.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(AndroidX.Fragment.App.DialogFragment).IsAssignableFrom(t))
				?? throw new ArgumentException("No dialog fragment " + name);
			if (!(ActivityThread.Top is Android.Support.V4.App.FragmentActivity activity))
				return "no fragment activity";
			((AndroidX.Fragment.App.DialogFragment)Activator.CreateInstance(type)).Show(activity.SupportFragmentManager, type.Name);
			return null;
		}));

		/// <summary>Performs one action (tap ID|TEXT, type ID TEXT, back, menu ITEM|home, refresh [ID],
		/// network on|off, screen), waits until the app is idle, and returns the screen.</summary>
		public string Do(string action) => Step(AsApp(() => Act(action)));

		string Step(string note) => Screen(WaitIdle(), note);

		/// <summary>Waits (idle, then showing the screen again) until the screen holds the text, for an
		/// app that waits on a timer, or until the timeout; returns the screen.</summary>
		public string WaitFor(string text, TimeSpan? timeout = null)
		{
			var deadline = DateTime.UtcNow + (timeout ?? Timeout);
			var events = new StringBuilder();
			while (true)
			{
				var idle = WaitIdle(deadline - DateTime.UtcNow);
				var screen = AsApp(Render);
				foreach (var line in ActivityThread.TakeEvents())
					events.AppendLine(line);
				if ((screen + events).Contains(text) || DateTime.UtcNow >= deadline)
					return screen + events + (idle ? "" : "(still busy)\n");
				Thread.Sleep(50);
			}
		}

		string Screen(bool idle, string note)
		{
			var text = new StringBuilder(AsApp(Render));
			foreach (var line in ActivityThread.TakeEvents())
				text.AppendLine(line);
			if (note != null)
				text.AppendLine(note);
			if (!idle)
				text.AppendLine("(still busy)");
			return text.ToString();
		}

		/// <summary>Waits until no UI message runs or is due within 2 s, no thread-pool work is queued, no
		/// work of the app runs, and no HTTP request is open, for the Quiet time; false on Timeout.</summary>
		public bool WaitIdle(TimeSpan? timeout = null)
		{
			var deadline = DateTime.UtcNow + (timeout ?? Timeout);
			var quietSince = DateTime.UtcNow;
			while (DateTime.UtcNow < deadline)
			{
				if (!ActivityThread.Looper.IsIdle(2000) || ThreadPool.PendingWorkItemCount > 0 || Interlocked.Read(ref httpActive) > 0 || Interlocked.Read(ref appWork) > 0)
					quietSince = DateTime.UtcNow;
				else if (DateTime.UtcNow - quietSince >= Quiet)
					return true;
				Thread.Sleep(10);
			}
			return false;
		}

		/// <summary>Runs a function on the UI thread and returns its result.</summary>
		public T OnUi<T>(Func<T> function)
		{
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				ActivityThread.Post(() =>
				{
					try { result = function(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				if (!done.Wait(Timeout))
					throw new TimeoutException("The UI thread is busy");
			}
			if (error != null)
				throw new InvalidOperationException(error.Message, error);
			return result;
		}

		/// <summary>Runs the app's part of a step on the UI thread; what it throws is the app's crash.</summary>
		string AsApp(Func<string> function) => OnUi(() =>
		{
			try
			{
				return function();
			}
			catch (Exception e)
			{
				ActivityThread.Crash(e);
				return null;
			}
		});

		/// <summary>The screen's root views: the top dialog, else the top activity's content.</summary>
		static View Root => ActivityThread.Dialogs.LastOrDefault()?.ContentView ?? ActivityThread.Top?.ContentView;

		string Act(string action)
		{
			var parts = action.Trim().Split(new[] { ' ' }, 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "":
				case "screen":
					return null;
				case "tap":
					var view = Find(arg);
					return view == null ? "no view " + arg : Tap(view);
				case "type":
					var field = arg.Split(new[] { ' ' }, 2);
					if (!(Find(field[0]) is EditText edit))
						return "no text field " + field[0];
					edit.Text = field.Length > 1 ? field[1] : "";
					return null;
				case "back":
					var dialog = ActivityThread.Dialogs.LastOrDefault();
					if (dialog != null)
					{
						if (dialog.Cancelable)
							dialog.Cancel();
					}
					else
						ActivityThread.Top?.OnBackPressed();
					return null;
				case "menu":
					return Menu(arg);
				case "refresh":
					var swipe = (arg == "" ? Shown(Root).OfType<SwipeRefreshLayout>().FirstOrDefault() : Find(arg)) as SwipeRefreshLayout;
					if (swipe == null)
						return "no refresh view " + arg;
					swipe.Pull();
					return null;
				case "drag":
					return Drag(arg);
				case "network":
					Android.Net.ConnectivityManager.Connected = arg != "off";
					return "network " + (arg == "off" ? "off" : "on");
				default:
					return "unknown action " + parts[0] + " (tap, type, back, menu, refresh, network, drag, screen, quit)";
			}
		}

		/// <summary>The view with that id name, else the first whose text is that (in any case).</summary>
		static View Find(string key)
		{
			var views = Shown(Root).ToList();
			return views.FirstOrDefault(v => v.Id != 0 && ResourceTable.Name(v.Id) == key)
				?? views.FirstOrDefault(v => Text(v) == key)
				?? views.FirstOrDefault(v => string.Equals(Text(v), key, StringComparison.OrdinalIgnoreCase));
		}

		static IEnumerable<View> Shown(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					if (group.IsChildShown(group.GetChildAt(i)))
						foreach (var child in Shown(group.GetChildAt(i)))
							yield return child;
		}

		static string Text(View view) => view is TextView text ? text.Text : view is Toolbar toolbar ? toolbar.Title : null;

		/// <summary>A tap goes to the view, or the nearest parent, that has click listeners (a disabled one
		/// takes it and does nothing); inside a list, to the list item.</summary>
		static string Tap(View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
			{
				if (v.HasOnClickListeners || v is CompoundButton)
				{
					if (!v.Enabled)
						return "disabled";
					v.PerformClick();
					return null;
				}
				if (v.Parent is ListView list)
				{
					var position = list.IndexOfChild(v);
					if (list.Adapter.IsEnabled(position))
						list.PerformItemClick(v, position, list.Adapter.GetItemId(position));
					return null;
				}
			}
			return "nothing happens";
		}

		/// <summary>drag ID|TEXT POSITION: moves the list item holding that view to the position, as a finger
		/// does on a list that takes drags.</summary>
		static string Drag(string arg)
		{
			var cut = arg.LastIndexOf(' ');
			if (cut < 0 || !int.TryParse(arg.Substring(cut + 1), out var to))
				return "drag ID|TEXT POSITION";
			for (var v = Find(arg.Substring(0, cut)); v != null; v = v.Parent as View)
				if (v.Parent is AndroidX.RecyclerView.Widget.RecyclerView list)
					return list.Drag(list.IndexOfChild(v), to) ? null : "the list takes no drag there";
			return "no list item " + arg.Substring(0, cut);
		}

		static Android.Views.Menu OptionsMenu(Activity activity)
		{
			if (activity.Menu == null)
			{
				var menu = new Android.Views.Menu();
				if (!activity.OnCreateOptionsMenu(menu))
					menu.Clear();
				activity.Menu = menu;
			}
			return (Android.Views.Menu)activity.Menu;
		}

		static string Menu(string key)
		{
			var activity = ActivityThread.Top;
			if (activity == null)
				return "no activity";
			var item = key == "home" || key == "up"
				? new Android.Views.MenuItem { ItemId = Android.Resource.Id.Home }
				: OptionsMenu(activity).Items.FirstOrDefault(i => i.Visible && (ResourceTable.Name(i.ItemId) == key || string.Equals(i.Title, key, StringComparison.OrdinalIgnoreCase)));
			if (item == null)
				return "no menu item " + key;
			activity.OnOptionsItemSelected(item);
			return null;
		}

		static string Render()
		{
			var text = new StringBuilder();
			var activity = ActivityThread.Top;
			if (activity == null)
				text.AppendLine("(no activity)");
			else
			{
				text.AppendLine("[" + activity.GetType().Name + "]");
				Write(text, activity.ContentView, 1);
				foreach (var item in OptionsMenu(activity).Items.Where(i => i.Visible))
					text.AppendLine("  menu #" + ResourceTable.Name(item.ItemId) + " " + Quote(item.Title));
			}
			foreach (var dialog in ActivityThread.Dialogs)
			{
				text.AppendLine("[dialog" + (dialog.Title == null ? "" : " " + Quote(dialog.Title)) + "]");
				Write(text, dialog.ContentView, 1);
			}
			return text.ToString();
		}

		/// <summary>One line per visible view; a layout with no id and nothing to show is left out (its
		/// children move up), except as a list item.</summary>
		static void Write(StringBuilder text, View view, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			var line = Describe(view);
			var plain = view is ViewGroup && line == view.GetType().Name && !(view.Parent is ListView);
			if (!plain)
				text.Append(' ', depth * 2).AppendLine(line);
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					if (group.IsChildShown(group.GetChildAt(i)))
						Write(text, group.GetChildAt(i), plain ? depth : depth + 1);
		}

		static string Describe(View view)
		{
			var parts = new List<string> { view.GetType().Name };
			if (ResourceTable.Name(view.Id) is string id)
				parts.Add("#" + id);
			var text = Text(view);
			if (!string.IsNullOrEmpty(text))
				parts.Add(Quote(text));
			else if (view is TextView field && field.Hint != null)
				parts.Add("hint=" + Quote(field.Hint));
			if (view is CompoundButton button)
				parts.Add(button.Checked ? "checked" : "unchecked");
			if (view is TabLayout.TabView tab && tab.Tab.IsSelected)
				parts.Add("selected");
			if (view is Toolbar toolbar && toolbar.HomeAsUp)
				parts.Add("up");
			if (view is SwipeRefreshLayout swipe && swipe.Refreshing)
				parts.Add("refreshing");
			if (view is ImageView image && image.Source != null)
				parts.Add("image=" + image.Source);
			if (view.HostState != null)
				parts.Add(view.HostState);
			if (!view.Enabled)
				parts.Add("disabled");
			if (view.Background is ColorDrawable background)
				parts.Add("bg=" + background.Color);
			if (view is TextView colored && colored.TextColor != null)
				parts.Add("color=" + colored.TextColor);
			return string.Join(" ", parts);
		}

		static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";

		/// <summary>Ends the app: its activities are destroyed (so that their timers stop), then the UI thread.</summary>
		public void Dispose()
		{
			AsApp(() =>
			{
				foreach (var activity in Enumerable.Reverse(ActivityThread.Stack).ToList())
					ActivityThread.MoveTo(activity, ActivityThread.Destroyed);
				ActivityThread.Stack.Clear();
				return null;
			});
			ActivityThread.Stop();
		}
	}
}
