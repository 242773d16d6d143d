// Stands in for Android.OS: bundles, the build version, and the UI thread's message queue (Looper,
// Handler). The main looper runs on one thread; a SynchronizationContext installed there posts to it,
// so an await on the UI thread resumes on it, as on a device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle other)
		{
			if (other != null)
				foreach (var pair in other.Values)
					Values[pair.Key] = pair.Value;
		}

		public bool IsEmpty => Values.Count == 0;

		public bool ContainsKey(string key) => Values.ContainsKey(key);

		public void PutString(string key, string value) => Values[key] = value;

		public void PutInt(string key, int value) => Values[key] = value;

		public void PutBoolean(string key, bool value) => Values[key] = value;

		public string GetString(string key) => GetString(key, null);

		public string GetString(string key, string defaultValue) =>
			Values.TryGetValue(key, out var value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;

		public int GetInt(string key) => GetInt(key, 0);

		public int GetInt(string key, int defaultValue) => Get(key, defaultValue, int.TryParse);

		public bool GetBoolean(string key) => GetBoolean(key, false);

		public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue, bool.TryParse);

		delegate bool Parser<T>(string text, out T value);

		/// <summary>A value of another type gives the default, as on Android; a string (such as an extra
		/// typed on the host's command line) is parsed.</summary>
		T Get<T>(string key, T defaultValue, Parser<T> parse)
		{
			if (!Values.TryGetValue(key, out var value))
				return defaultValue;
			if (value is T typed)
				return typed;
			return value is string text && parse(text, out var parsed) ? parsed : defaultValue;
		}
	}

	public interface IBinder
	{
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
		NMr1 = 25,
	}

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.NMr1;
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		[ThreadStatic] static Looper current;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		readonly object gate = new object();
		readonly List<(long Due, long Seq, Action Run)> queue = new List<(long, long, Action)>();
		long seq;
		bool quit, running;

		Looper()
		{
			Thread = Thread.CurrentThread;
		}

		public static Looper MainLooper { get; private set; }

		public Thread Thread { get; }

		public static Looper MyLooper() => current;

		public static void Prepare()
		{
			if (current != null)
				throw new InvalidOperationException("Only one Looper may be created per thread");
			current = new Looper();
		}

		public static void PrepareMainLooper()
		{
			Prepare();
			MainLooper = current;
		}

		/// <summary>Runs the current thread's queue until Quit. An exception thrown by a message is the
		/// app's crash: it is reported and the loop goes on, so the host can show it.</summary>
		public static void Loop()
		{
			var looper = current;
			while (true)
			{
				Action next = null;
				lock (looper.gate)
				{
					while (next == null)
					{
						if (looper.quit)
							return;
						int first = -1;
						for (int i = 0; i < looper.queue.Count; i++)
							if (first < 0 || (looper.queue[i].Due, looper.queue[i].Seq).CompareTo((looper.queue[first].Due, looper.queue[first].Seq)) < 0)
								first = i;
						long wait = first < 0 ? Timeout.Infinite : looper.queue[first].Due - Now;
						if (first >= 0 && wait <= 0)
						{
							next = looper.queue[first].Run;
							looper.queue.RemoveAt(first);
						}
						else
							Monitor.Wait(looper.gate, (int)wait);
					}
					looper.running = true;
				}
				try
				{
					next();
				}
				catch (Exception e)
				{
					Android.App.ActivityThread.Crash(e);
				}
				finally
				{
					lock (looper.gate)
						looper.running = false;
				}
			}
		}

		public void Quit()
		{
			lock (gate)
			{
				quit = true;
				Monitor.PulseAll(gate);
			}
		}

		static long Now => clock.ElapsedMilliseconds;

		internal bool Post(Action action, long delayMillis)
		{
			lock (gate)
			{
				if (quit)
					return false;
				queue.Add((Now + Math.Max(0, delayMillis), seq++, action));
				Monitor.PulseAll(gate);
				return true;
			}
		}

		/// <summary>True when no message runs and none is due within the horizon.</summary>
		internal bool IsIdle(long horizonMillis)
		{
			lock (gate)
				return !running && queue.TrueForAll(m => m.Due > Now + horizonMillis);
		}
	}

	public class Handler : Java.Lang.Object
	{
		public Handler()
			: this(Looper.MyLooper() ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare()"))
		{
		}

		public Handler(Looper looper)
		{
			Looper = looper;
		}

		public Looper Looper { get; }

		public bool Post(Action action) => Looper.Post(action, 0);

		public bool PostDelayed(Action action, long delayMillis) => Looper.Post(action, delayMillis);
	}

	sealed class LooperSynchronizationContext : SynchronizationContext
	{
		readonly Looper looper;

		public LooperSynchronizationContext(Looper looper)
		{
			this.looper = looper;
		}

		public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state), 0);

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Looper.MyLooper() == looper)
			{
				d(state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				if (looper.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0))
					done.Wait();
			}
			if (error != null)
				throw new System.Reflection.TargetInvocationException(error);
		}

		public override SynchronizationContext CreateCopy() => this;
	}
}
