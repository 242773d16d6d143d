// Stands in for Android.App: activities and their lifecycle, the application, the manifest attributes
// that the host reads (MainLauncher, NoHistory, Label), and dialogs, which the host shows and taps.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public bool Exported { get; set; }
	}

	public enum DialogFragmentStyle
	{
		Normal = 0,
		NoTitle = 1,
		NoFrame = 2,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	public class Application : Context
	{
		public Application()
		{
		}

		protected Application(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public static Context Context => ActivityThread.App;

		public virtual void OnCreate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => ActivityThread.Callbacks.Add(callback);

		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => ActivityThread.Callbacks.Remove(callback);

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityStarted(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityStopped(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityDestroyed(Activity activity);
		}
	}

	/// <summary>An activity. ActivityThread creates it for an intent and moves it through its lifecycle
	/// on the UI thread; it is also its own layout inflater's fallback factory (OnCreateView), as on
	/// Android.</summary>
	[Register("android/app/Activity")]
	public class Activity : Context, LayoutInflater.IFactory
	{
		LayoutInflater inflater;
		internal int State;
		internal bool Started, NoHistory;
		internal IMenu Menu;
		internal View ContentView;

		public Intent Intent { get; set; }

		public string Title { get; set; }

		public Window Window { get; } = new Window();

		public bool IsFinishing { get; internal set; }

		public LayoutInflater LayoutInflater => inflater ?? (inflater = new LayoutInflater(this));

		public MenuInflater MenuInflater => new MenuInflater(this);

		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

		public virtual void SetContentView(View view) => ContentView = view;

		public View FindViewById(int id) => ContentView?.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public void RunOnUiThread(Action action) => ActivityThread.RunOnUi(action);

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPostResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// savedInstanceState is always null in this stub, so an activity never gets saved state
		/// back, unlike Android, which passes the saved bundle when it recreates the activity.
		/// </summary>
		internal void Create() => OnCreate(null);
		internal void Restart() => OnRestart();
		internal void Start() => OnStart();
		internal void Resume()
		{
			OnResume();
			OnPostResume();
		}
		internal void Pause() => OnPause();
		internal void Stop() => OnStop();
		internal void Destroy() => OnDestroy();

		public virtual View OnCreateView(string name, Context context, IAttributeSet attrs) => null;

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		public virtual void InvalidateOptionsMenu() => Menu = null;

		public virtual void OnBackPressed() => Finish();

		public virtual void Finish() => ActivityThread.Finish(this);

		/// <summary>Transitions are not played; the last one asked for is kept.</summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) => PendingTransition = (enterAnim, exitAnim);

		internal (int Enter, int Exit) PendingTransition;
	}

	/// <summary>A dialog window over the activity. Its content view is what the host shows, and taps,
	/// while it is showing; back cancels it when it is cancelable.</summary>
	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		internal View ContentView { get; private set; }

		internal string Title { get; private set; }

		public bool IsShowing => ActivityThread.Dialogs.Contains(this);

		public bool Cancelable { get; private set; } = true;

		public event EventHandler DismissEvent;

		public event EventHandler CancelEvent;

		public void SetTitle(string title) => Title = title;

		public void SetCancelable(bool flag) => Cancelable = flag;

		public void SetContentView(View view) => ContentView = view;

		public void SetContentView(int layoutResID) => ContentView = LayoutInflater.From(Context).Inflate(layoutResID, null);

		public View FindViewById(int id) => ContentView?.FindViewById(id);

		public virtual void Show() => ActivityThread.RunOnUi(() =>
		{
			if (!IsShowing)
				ActivityThread.Dialogs.Add(this);
		});

		public virtual void Dismiss() => ActivityThread.RunOnUi(() =>
		{
			if (ActivityThread.Dialogs.Remove(this))
				DismissEvent?.Invoke(this, EventArgs.Empty);
		});

		public virtual void Cancel() => ActivityThread.RunOnUi(() =>
		{
			if (!IsShowing)
				return;
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		});
	}
}
