// Stands in for Android.Content.Res and Android.Util: the app's resources, read from its generated
// Resource class (ids and names) and from the layout, menu and values XML embedded in its assembly,
// and the attribute set that the inflater hands to each view.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		/// <summary>
		/// In this stub the density is fixed at 2, where Android takes the metrics from the
		/// device's screen.
		/// </summary>
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2f };

		public Configuration Configuration { get; } = new Configuration();

		/// <summary>A colour of the app's values XML.</summary>
		public int GetColor(int id, Theme theme) => ResourceTable.Color("@color/" + Name(id, "color")) ?? throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));

		static string Name(int id, string type) => ResourceTable.Type(id) == type ? ResourceTable.Name(id) : null;

		public string GetString(int id) => ResourceTable.Strings.TryGetValue(ResourceTable.Name(id) ?? "", out var text)
			? text : throw new NotFoundException("String resource ID #0x" + id.ToString("x"));

		/// <summary>
		/// This stub ignores defPackage and looks up name only as a plain entry name of defType,
		/// giving 0 when it is absent. Android also uses the package and accepts a full
		/// "package:type/name" in name.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.Id(defType, name);

		public string GetResourceEntryName(int resid) => ResourceTable.Name(resid) ?? throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));

		/// <summary>
		/// A colour resource gives a ColorDrawable of its value, and any other id gives a blank
		/// placeholder that keeps only its name. An unknown id also gives a placeholder, named "/",
		/// where Android throws NotFoundException and decodes real images.
		/// </summary>
		internal Drawable GetDrawable(int id) => ResourceTable.Drawable("@" + ResourceTable.Type(id) + "/" + ResourceTable.Name(id));

		public class Theme : Java.Lang.Object
		{
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message)
				: base(message)
			{
			}
		}
	}

	/// <summary>The app's assets (fonts); none ship, so only names are handed out.</summary>
	public class AssetManager : Java.Lang.Object
	{
	}

	[Flags]
	public enum UiMode
	{
		NightNo = 0x10,
		NightYes = 0x20,
		NightMask = 0x30,
	}

	/// <summary>The device configuration: its locale and layout direction (set by the app), day mode.</summary>
	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// This stub starts in day mode and changes only if the app sets it, whereas Android fills
		/// the mode from the system's night-mode setting.
		/// </summary>
		public UiMode UiMode { get; set; } = UiMode.NightNo;

		/// <summary>A phone's.</summary>
		public int SmallestScreenWidthDp { get; set; } = 360;

		internal Java.Util.Locale Locale { get; private set; }

		public void SetLocale(Java.Util.Locale locale) => Locale = locale;

		/// <summary>
		/// This body is empty in the stub, so the layout direction is never taken from the locale,
		/// unlike Android.
		/// </summary>
		public void SetLayoutDirection(Java.Util.Locale locale)
		{
		}
	}

	/// <summary>A blank placeholder for a drawable resource; its name is kept for the host.</summary>
	sealed class ResourceDrawable : Drawable
	{
		public ResourceDrawable(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	static class ResourceTable
	{
		public const string AndroidNs = "http://schemas.android.com/apk/res/android";

		static readonly Dictionary<(string Type, string Name), int> ids = new Dictionary<(string, string), int>();
		static readonly Dictionary<int, (string Type, string Name)> names = new Dictionary<int, (string, string)>();
		static Assembly app;
		static int nextId;
		internal static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
		internal static readonly Dictionary<string, string> Colors = new Dictionary<string, string>();
		internal static string Package = "", Label = "";

		/// <summary>Reads the app's generated Resource class (any type named Resource with nested Id or
		/// Layout classes of int constants) and its embedded values XML and manifest.</summary>
		internal static void Load(Assembly assembly)
		{
			app = assembly;
			ids.Clear();
			names.Clear();
			Strings.Clear();
			Colors.Clear();
			nextId = 0x7f7f0000;
			Add(typeof(Android.Resource), "android:");
			Add(assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && (t.GetNestedType("Id") != null || t.GetNestedType("Layout") != null)), "");
			foreach (var doc in Documents("values/"))
				foreach (var e in doc.Root.Elements())
					(e.Name.LocalName == "color" ? Colors : e.Name.LocalName == "string" ? Strings : null)?.Add((string)e.Attribute("name"), Unescape(e.Value));
			var manifest = Documents("AndroidManifest.xml").FirstOrDefault()?.Root;
			Package = (string)manifest?.Attribute("package") ?? assembly.GetName().Name.ToLowerInvariant();
			Label = Text((string)manifest?.Element("application")?.Attribute(XName.Get("label", AndroidNs))) ?? "";
		}

		static void Add(Type resource, string prefix)
		{
			if (resource == null)
				return;
			foreach (var kind in resource.GetNestedTypes())
			{
				var type = prefix + (kind.Name switch { "Attribute" => "attr", "Dimension" => "dimen", "Animation" => "anim", "Boolean" => "bool", var n => n.ToLowerInvariant() });
				foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					var id = (int)field.GetValue(null);
					var name = prefix == "" ? field.Name : char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
					ids[(type, name)] = id;
					if (type != "styleable" && type != "android:styleable")
						names[id] = (type, name);
				}
			}
		}

		static IEnumerable<XDocument> Documents(string prefix) => app.GetManifestResourceNames()
			.Where(n => n.StartsWith(prefix, StringComparison.Ordinal))
			.Select(n => { using (var s = app.GetManifestResourceStream(n)) return XDocument.Load(s); });

		static string Unescape(string text)
		{
			text = text.Trim();
			if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
				text = text.Substring(1, text.Length - 2);
			return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
		}

		internal static string Name(int id) => names.TryGetValue(id, out var n) ? n.Name : null;

		internal static string Type(int id) => names.TryGetValue(id, out var n) ? n.Type : null;

		internal static int Id(string type, string name) => ids.TryGetValue((type, name), out var id) ? id : 0;

		/// <summary>The XML of a layout or menu resource, as embedded in the app assembly.</summary>
		internal static XElement Xml(int id)
		{
			var name = names.TryGetValue(id, out var n) ? n.Type + "/" + n.Name + ".xml" : null;
			using (var stream = name == null ? null : app.GetManifestResourceStream(name))
				return stream == null ? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " " + name) : XDocument.Load(stream).Root;
		}

		/// <summary>"@+id/x", "@id/x" or "@android:id/x" to an id; an id that the Resource class lacks gets
		/// a new number.</summary>
		internal static int ViewId(string raw)
		{
			var (type, name) = Reference(raw);
			if (type == null || !type.EndsWith("id", StringComparison.Ordinal))
				return 0;
			if (!ids.TryGetValue((type, name), out var id))
			{
				ids[(type, name)] = id = nextId++;
				names[id] = (type, name);
			}
			return id;
		}

		static (string Type, string Name) Reference(string raw)
		{
			if (raw == null || raw.Length < 2 || raw[0] != '@' || !raw.Contains('/'))
				return (null, null);
			var parts = raw.Substring(raw[1] == '+' ? 2 : 1).Split('/');
			return (parts[0], parts[1]);
		}

		/// <summary>A text attribute: "@string/x" from the values, a literal as written.</summary>
		internal static string Text(string raw)
		{
			var (type, name) = Reference(raw);
			return type == "string" ? (Strings.TryGetValue(name, out var text) ? text : raw) : raw;
		}

		internal static Color? Color(string raw)
		{
			var (type, name) = Reference(raw);
			if (type == "color")
				return Colors.TryGetValue(name, out var value) ? Color(value) : null;
			if (raw == null || !raw.StartsWith("#", StringComparison.Ordinal))
				return null;
			var hex = raw.Length == 4 || raw.Length == 5 ? string.Concat(raw.Substring(1).Select(c => new string(c, 2))) : raw.Substring(1);
			return new Color((int)uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber));
		}

		internal static Drawable Drawable(string raw)
		{
			var color = Color(raw);
			if (color != null)
				return new ColorDrawable(color.Value);
			var (type, name) = Reference(raw);
			return type == null ? null : new ResourceDrawable(type + "/" + name);
		}
	}
}

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }

		/// <summary>
		/// This stub fixes the width at 720 pixels instead of the device screen's real width.
		/// </summary>
		public int WidthPixels { get; set; } = 720;
	}

	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeNamespace(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceUri, string name);
		int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
	}

	/// <summary>The raw attributes of one layout element, in every namespace (android:, app/local:).</summary>
	sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly List<XAttribute> attributes;

		public XmlAttributeSet(System.Xml.Linq.XElement element)
		{
			attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
		}

		public int AttributeCount => attributes.Count;

		public string GetAttributeName(int index) => attributes[index].Name.LocalName;

		public string GetAttributeNamespace(int index) => attributes[index].Name.NamespaceName;

		public string GetAttributeValue(int index) => attributes[index].Value;

		/// <summary>A null namespace matches the name in any namespace.</summary>
		public string GetAttributeValue(string namespaceUri, string name) =>
			attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;

		public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
		{
			var value = GetAttributeValue(namespaceUri, attribute);
			var slash = value == null ? -1 : value.IndexOf('/');
			if (slash < 0 || value[0] != '@')
				return defaultValue;
			var id = Content.Res.ResourceTable.Id(value.Substring(1, slash - 1).TrimStart('+'), value.Substring(slash + 1));
			return id == 0 ? defaultValue : id;
		}
	}
}

namespace Android
{
	/// <summary>The framework's own resource ids that the apps name.</summary>
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
		}
	}
}
