// Stands in for Android.Content (Context, Intent, shared preferences), Android.Content.PM and Android.Net.Uri.
// Files and shared preferences live in the data folder that the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public Context()
		{
		}

		protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public virtual Context ApplicationContext => ActivityThread.App;

		public virtual Resources Resources => Resources.Instance;

		public virtual string PackageName => ResourceTable.Package;

		internal int ThemeResId { get; private set; }

		public virtual void SetTheme(int resid) => ThemeResId = resid;

		public string GetString(int resId) => Resources.GetString(resId);

		public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(ActivityThread.DataDir, "files")).FullName);

		public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

		public AssetManager Assets { get; } = new AssetManager();

		/// <summary>Broadcasts go to other apps: they are recorded.</summary>
		public virtual void SendBroadcast(Intent intent) => ActivityThread.Record("broadcast: " + intent);

		/// <summary>
		/// Returns this same context, so the override configuration has no effect here; Android
		/// returns a new context whose resources use the given configuration.
		/// </summary>
		public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => this;

		public const string ConnectivityService = "connectivity";

		public const string InputMethodService = "input_method";

		/// <summary>
		/// Only these two names give a service in this stub, and every other name gives null;
		/// Android also returns its other system services for the names it knows.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService(string name) =>
			name == ConnectivityService ? new Android.Net.ConnectivityManager() : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ClearTask = 0x00008000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		public Intent()
		{
		}

		public Intent(Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		internal Type ComponentType { get; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public ActivityFlags Flags { get; set; }

		public Bundle Extras { get; private set; }

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		Bundle Put() => Extras ?? (Extras = new Bundle());

		public Intent PutExtra(string name, string value)
		{
			Put().PutString(name, value);
			return this;
		}

		public Intent PutExtra(string name, int value)
		{
			Put().PutInt(name, value);
			return this;
		}

		public Intent PutExtra(string name, bool value)
		{
			Put().PutBoolean(name, value);
			return this;
		}

		public Intent PutExtras(Bundle extras)
		{
			foreach (var pair in extras.Values)
				Put().Values[pair.Key] = pair.Value;
			return this;
		}

		public string GetStringExtra(string name) => Extras?.GetString(name);

		public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);

		public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);

		public override string ToString() =>
			string.Join(" ", new[] { Action ?? ComponentType?.Name, Data?.ToString() }.Concat(Extras == null ? new string[0] : Extras.Values.Select(p => p.Key + "=" + p.Value)).Where(s => s != null));
	}

	public enum FileCreationMode
	{
		Private = 0,
	}

	public interface ISharedPreferences
	{
		bool Contains(string key);
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
		void Apply();
	}

	/// <summary>One file per name, shared_prefs/NAME.xml in the data folder, in Android's format.</summary>
	sealed class SharedPreferences : ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly string file;

		SharedPreferences(string file)
		{
			this.file = file;
			if (!File.Exists(file))
				return;
			foreach (var e in XDocument.Load(file).Root.Elements())
			{
				var name = (string)e.Attribute("name");
				var value = (string)e.Attribute("value");
				values[name] = e.Name.LocalName == "int" ? int.Parse(value) : e.Name.LocalName == "boolean" ? bool.Parse(value) : (object)e.Value;
			}
		}

		internal static SharedPreferences Open(string name)
		{
			var file = Path.Combine(ActivityThread.DataDir, "shared_prefs", name + ".xml");
			lock (open)
			{
				if (!open.TryGetValue(file, out var prefs))
					open[file] = prefs = new SharedPreferences(file);
				return prefs;
			}
		}

		T Get<T>(string key, T defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) && value is T typed ? typed : defValue;
		}

		public bool Contains(string key)
		{
			lock (values)
				return values.ContainsKey(key);
		}

		public string GetString(string key, string defValue) => Get(key, defValue);

		public int GetInt(string key, int defValue) => Get(key, defValue);

		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

		public ISharedPreferencesEditor Edit() => new Editor(this);

		sealed class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly List<(string Key, object Value, bool Remove)> changes = new List<(string, object, bool)>();

			public Editor(SharedPreferences prefs)
			{
				this.prefs = prefs;
			}

			ISharedPreferencesEditor Change(string key, object value, bool remove = false)
			{
				changes.Add((key, value, remove));
				return this;
			}

			public ISharedPreferencesEditor PutString(string key, string value) => Change(key, value, value == null);

			public ISharedPreferencesEditor PutInt(string key, int value) => Change(key, value);

			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Change(key, value);

			public ISharedPreferencesEditor Remove(string key) => Change(key, null, true);

			/// <summary>
			/// Writes the file at once, just as Commit does. Android's Apply also updates memory at
			/// once, but writes to disk in the background.
			/// </summary>
			public void Apply() => Commit();

			public bool Commit()
			{
				lock (prefs.values)
				{
					foreach (var change in changes)
						if (change.Remove)
							prefs.values.Remove(change.Key);
						else
							prefs.values[change.Key] = change.Value;
					changes.Clear();
					Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
					new XElement("map", prefs.values.Select(p => p.Value is string s
						? new XElement("string", new XAttribute("name", p.Key), s)
						: new XElement(p.Value is int ? "int" : "boolean", new XAttribute("name", p.Key), new XAttribute("value", p.Value.ToString().ToLowerInvariant())))).Save(prefs.file);
				}
				return true;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);

		System.Uri Parsed => System.Uri.TryCreate(text, UriKind.Absolute, out var uri) ? uri : null;

		public string Host => Parsed?.Host;

		public string Scheme => Parsed?.Scheme;

		/// <summary>-1 when the URI names no port.</summary>
		public int Port => Parsed == null || Parsed.IsDefaultPort ? -1 : Parsed.Port;

		public override string ToString() => text;
	}

	/// <summary>The device's network, which the host switches on and off.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		internal static bool Connected = true;

		public NetworkInfo ActiveNetworkInfo => Connected ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// Reads the current switch, so a NetworkInfo fetched earlier changes when the host
		/// switches. Android's NetworkInfo is a snapshot taken when it was fetched.
		/// </summary>
		public bool IsConnected => ConnectivityManager.Connected;
	}
}
