// Stands in for Google Play services (availability, Analytics), Firebase instance ids and Mobile Center.
// These are services, not rebuilt: they record what the app hands them for the host to show. Play
// services count as present; the Firebase token is made once per data folder and kept there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
	}
}

namespace Android.Gms.Analytics
{
	public sealed class GoogleAnalytics : Java.Lang.Object
	{
		static GoogleAnalytics instance;

		public static GoogleAnalytics GetInstance(Context context) => instance ?? (instance = new GoogleAnalytics());

		internal int DispatchPeriod { get; private set; }

		public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) => DispatchPeriod = dispatchPeriodInSeconds;

		public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
	}

	/// <summary>Records each hit it sends, with the screen name set before it.</summary>
	public class Tracker : Java.Lang.Object
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		internal Tracker(string trackingId)
		{
			fields["&tid"] = trackingId;
		}

		/// <summary>
		/// Does nothing here, so uncaught exceptions are never sent as hits, unlike the Analytics
		/// tracker, which reports them once this is enabled.
		/// </summary>
		public void EnableExceptionReporting(bool enable)
		{
		}

		public void SetScreenName(string screenName) => fields["&cd"] = screenName;

		public void Send(IDictionary<string, string> hit) =>
			ActivityThread.Record("analytics: " + string.Join(" ", hit.Concat(fields.Where(f => !hit.ContainsKey(f.Key))).Select(p => p.Key.TrimStart('&') + "=" + p.Value)));
	}

	public class HitBuilders
	{
		public class ScreenViewBuilder
		{
			public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
		}

		public class EventBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "event" };

			EventBuilder Set(string key, string value)
			{
				hit[key] = value;
				return this;
			}

			public EventBuilder SetCategory(string category) => Set("&ec", category);

			public EventBuilder SetAction(string action) => Set("&ea", action);

			public EventBuilder SetLabel(string label) => Set("&el", label);

			public EventBuilder SetValue(long value) => Set("&ev", value.ToString());

			public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
		}

		public class ExceptionBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "exception" };

			public ExceptionBuilder SetDescription(string description)
			{
				hit["&exd"] = description;
				return this;
			}

			public ExceptionBuilder SetFatal(bool fatal)
			{
				hit["&exf"] = fatal ? "1" : "0";
				return this;
			}

			public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
		}
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		/// <summary>This install's token: made on first use and kept in the data folder.</summary>
		public string Token
		{
			get
			{
				var file = Path.Combine(ActivityThread.DataDir, "firebase_iid");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file);
			}
		}
	}
}

namespace Microsoft.Azure.Mobile
{
	public enum LogLevel
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7,
		None = 99,
	}

	public static class MobileCenter
	{
		public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

		public static void Start(string appSecret, params Type[] services) =>
			ActivityThread.Record("mobilecenter: start " + string.Join(", ", services.Select(s => s.Name)));
	}
}

namespace Microsoft.Azure.Mobile.Crashes
{
	public class Crashes
	{
	}
}
