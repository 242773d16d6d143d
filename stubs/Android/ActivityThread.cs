// Stands in for the part of Android that runs an app: the main thread and its looper, the task's back
// stack of activities and their lifecycle, the dialogs on screen, and a log of what the app handed to
// the outside (toasts, intents for other apps, analytics hits, crashes) for the host to show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
	static class ActivityThread
	{
		internal const int Destroyed = -1, Initial = 0, Created = 1, Started = 2, Resumed = 3;

		internal static Looper Looper { get; private set; }
		internal static Application App { get; private set; }
		internal static Assembly AppAssembly { get; private set; }
		internal static string DataDir { get; private set; }
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly List<Application.IActivityLifecycleCallbacks> Callbacks = new List<Application.IActivityLifecycleCallbacks>();
		static readonly List<string> events = new List<string>();

		/// <summary>Starts the main thread for an app whose files live in dataDir; ends the one before.</summary>
		internal static void Start(Assembly app, string dataDir)
		{
			Looper?.Quit();
			Stack.Clear();
			Dialogs.Clear();
			Callbacks.Clear();
			TakeEvents();
			AppAssembly = app;
			DataDir = Directory.CreateDirectory(dataDir).FullName;
			ResourceTable.Load(app);
			using (var ready = new ManualResetEventSlim())
			{
				new Thread(() =>
				{
					Looper.PrepareMainLooper();
					SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(Looper.MyLooper()));
					Looper = Looper.MyLooper();
					ready.Set();
					Looper.Loop();
				}) { IsBackground = true, Name = "main" }.Start();
				ready.Wait();
			}
		}

		/// <summary>Creates the app's [Application] class (else a plain Application) and calls OnCreate.</summary>
		internal static void CreateApplication()
		{
			var type = AppAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false));
			App = type == null ? new Application() : (Application)(type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }) is ConstructorInfo c
				? c.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
				: Activator.CreateInstance(type));
			App.OnCreate();
		}

		internal static void Stop() => Looper?.Quit();

		internal static bool OnUiThread => Looper.MyLooper() == Looper;

		internal static void Post(Action action, long delayMillis = 0) => Looper.Post(action, delayMillis);

		internal static void RunOnUi(Action action)
		{
			if (OnUiThread)
				action();
			else
				Post(action);
		}

		internal static void Record(string line)
		{
			lock (events)
				events.Add(line);
		}

		internal static List<string> TakeEvents()
		{
			lock (events)
			{
				var taken = events.ToList();
				events.Clear();
				return taken;
			}
		}

		internal static void Crash(Exception e)
		{
			Record("crash: " + e.GetType().FullName + ": " + e.Message);
			Console.Error.WriteLine(e);
		}

		internal static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing);

		/// <summary>An intent for an activity class starts it on the UI thread; any other intent (such as
		/// a link to open) is for another app and is recorded.</summary>
		internal static void StartActivity(Context from, Intent intent)
		{
			if (intent.ComponentType == null)
				Record("intent: " + intent);
			else
				Post(() => Launch(intent));
		}

		/// <summary>The previous activity pauses, the new one is created, started and resumed, then the
		/// previous one stops. NewTask|ClearTask finishes the whole task, ClearTop the activities from
		/// an earlier instance of the same class; a NoHistory activity is finished once left.</summary>
		static void Launch(Intent intent)
		{
			var attribute = intent.ComponentType.GetCustomAttribute<ActivityAttribute>();
			var previous = Top;
			var cleared = new List<Activity>();
			if (intent.Flags.HasFlag(ActivityFlags.NewTask | ActivityFlags.ClearTask))
				cleared.AddRange(Stack);
			else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
				cleared.AddRange(Stack.SkipWhile(a => a.GetType() != intent.ComponentType));
			if (previous != null && previous.NoHistory && !cleared.Contains(previous))
				cleared.Add(previous);
			foreach (var a in cleared)
				a.IsFinishing = true;
			if (previous != null)
				MoveTo(previous, Started);
			var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
			activity.Intent = intent;
			activity.Title = attribute?.Label ?? ResourceTable.Label;
			activity.NoHistory = attribute?.NoHistory == true || intent.Flags.HasFlag(ActivityFlags.NoHistory);
			Stack.Add(activity);
			MoveTo(activity, Resumed);
			foreach (var a in cleared)
			{
				MoveTo(a, Destroyed);
				Stack.Remove(a);
			}
			if (previous != null && !previous.IsFinishing)
				MoveTo(previous, activity.State == Resumed ? Created : Resumed);
		}

		internal static void Finish(Activity activity)
		{
			if (activity.IsFinishing)
				return;
			activity.IsFinishing = true;
			Post(() =>
			{
				if (!Stack.Contains(activity))
					return;
				MoveTo(activity, Started);
				Stack.Remove(activity);
				if (Top != null && !Stack.Any(a => a.State == Resumed))
					MoveTo(Top, Resumed);
				MoveTo(activity, Destroyed);
			});
		}

		/// <summary>Steps an activity up or down its lifecycle to the target state; a finishing activity
		/// goes down to destroyed instead of up.</summary>
		internal static void MoveTo(Activity a, int target)
		{
			while (a.State != target && a.State != Destroyed)
			{
				if (a.IsFinishing && target > a.State)
					target = Destroyed;
				if (target > a.State)
				{
					a.State++;
					switch (a.State)
					{
						case Created:
							a.Create();
							Notify(c => c.OnActivityCreated(a, null));
							break;
						case Started:
							if (a.Started)
								a.Restart();
							a.Started = true;
							a.Start();
							Notify(c => c.OnActivityStarted(a));
							break;
						case Resumed:
							a.Resume();
							Notify(c => c.OnActivityResumed(a));
							break;
					}
				}
				else
				{
					switch (a.State)
					{
						case Resumed:
							a.State = Started;
							a.Pause();
							Notify(c => c.OnActivityPaused(a));
							break;
						case Started:
							a.State = Created;
							a.Stop();
							Notify(c => c.OnActivityStopped(a));
							break;
						default:
							a.State = Destroyed;
							Dialogs.RemoveAll(d => d.Context == a);
							a.Destroy();
							Notify(c => c.OnActivityDestroyed(a));
							break;
					}
				}
			}
		}

		static void Notify(Action<Application.IActivityLifecycleCallbacks> call)
		{
			foreach (var callback in Callbacks.ToArray())
				call(callback);
		}
	}
}
