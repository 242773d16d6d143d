// Stands in for Android's styled text (Android.Text and its Style, Util, Method and Format parts) and
// for the Java reflection of Java.Lang.Class/Field: spannable strings keep their spans (links, colours,
// clickable spans) over ranges of their text; Html.FromHtml keeps the text of a small HTML subset
// (links, line breaks, paragraphs) with a URLSpan per link; Linkify adds a URLSpan per web address; a
// text layout breaks lines at newlines and every 40 characters, as a narrow screen would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;

namespace Android.Text
{
	public enum SpanTypes
	{
		ExclusiveExclusive = 33,
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
		int Length();
		Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
		int GetSpanStart(Java.Lang.Object what);
		int GetSpanEnd(Java.Lang.Object what);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
		void RemoveSpan(Java.Lang.Object what);
	}

	/// <summary>Text with spans, each over [start, end) of the text.</summary>
	public class SpannableString : Java.Lang.Object, ISpannable
	{
		readonly string text;
		internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

		public SpannableString(Java.Lang.ICharSequence source)
		{
			text = source?.ToString() ?? "";
			if (source is SpannableString spanned)
				Spans.AddRange(spanned.Spans);
		}

		public SpannableString(string source)
			: this(new Java.Lang.String(source))
		{
		}

		public int Length() => text.Length;

		public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
			Spans.Where(s => s.Start < end && s.End > start || s.Start == start).Where(s => type == null || type.Type.IsInstanceOfType(s.What)).Select(s => s.What).ToArray();

		public int GetSpanStart(Java.Lang.Object what) => Spans.Where(s => s.What == what).Select(s => s.Start).DefaultIfEmpty(-1).First();

		public int GetSpanEnd(Java.Lang.Object what) => Spans.Where(s => s.What == what).Select(s => s.End).DefaultIfEmpty(-1).First();

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			RemoveSpan(what);
			Spans.Add((what, start, end));
		}

		public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.What == what);

		public override string ToString() => text;

		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
	}

	public class SpannableStringBuilder : SpannableString
	{
		public SpannableStringBuilder(Java.Lang.ICharSequence source)
			: base(source)
		{
		}
	}

	public static class Html
	{
		/// <summary>The text of the HTML with a URLSpan over each link's text; br and p end lines.</summary>
		public static ISpanned FromHtml(string source)
		{
			var text = new StringBuilder();
			var links = new List<(string Url, int Start, int End)>();
			string href = null;
			int linkStart = 0;
			foreach (Match part in Regex.Matches(source ?? "", "<(/?)(\\w+)([^>]*)>|[^<]+|<"))
			{
				if (!part.Groups[2].Success)
					text.Append(WebUtility.HtmlDecode(part.Value));
				else if (part.Groups[2].Value.ToLowerInvariant() is "br" || part.Groups[2].Value.ToLowerInvariant() == "p" && part.Groups[1].Value == "/")
					text.Append('\n');
				else if (part.Groups[2].Value.ToLowerInvariant() == "a" && part.Groups[1].Value == "")
				{
					href = Regex.Match(part.Groups[3].Value, "href\\s*=\\s*[\"']([^\"']*)").Groups[1].Value;
					linkStart = text.Length;
				}
				else if (part.Groups[2].Value.ToLowerInvariant() == "a" && href != null)
				{
					links.Add((WebUtility.HtmlDecode(href), linkStart, text.Length));
					href = null;
				}
			}
			var spanned = new SpannableString(text.ToString().TrimEnd('\n'));
			foreach (var link in links)
				spanned.SetSpan(new Style.URLSpan(link.Url), link.Start, Math.Min(link.End, spanned.Length()), SpanTypes.ExclusiveExclusive);
			return spanned;
		}
	}

	public static class TextUtils
	{
		public enum TruncateAt
		{
			End = 2,
		}
	}

	/// <summary>The lines of a text view: a newline or 40 characters end a line.</summary>
	public class Layout : Java.Lang.Object
	{
		readonly List<int> ends = new List<int>();

		internal Layout(string text)
		{
			int start = 0;
			while (start < text.Length)
			{
				var newline = text.IndexOf('\n', start);
				var end = Math.Min(newline < 0 ? text.Length : newline + 1, start + 40);
				ends.Add(end);
				start = end;
			}
		}

		internal int LineCount => ends.Count;

		public int GetLineEnd(int line) => ends[line];
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public abstract class ClickableSpan : CharacterStyle
	{
		public abstract void OnClick(View widget);
	}

	/// <summary>A link: a click opens the URL with a view intent.</summary>
	public class URLSpan : ClickableSpan
	{
		public URLSpan(string url)
		{
			URL = url;
		}

		public string URL { get; }

		public override void OnClick(View widget) => widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL)));
	}

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan(int color)
		{
			ForegroundColor = color;
		}

		public int ForegroundColor { get; }
	}
}

namespace Android.Text.Util
{
	[Flags]
	public enum MatchOptions
	{
		WebUrls = 1,
		EmailAddresses = 2,
		PhoneNumbers = 4,
		All = 15,
	}

	public static class Linkify
	{
		/// <summary>Adds a URLSpan over each web address (and e-mail address) not yet inside a link.</summary>
		public static bool AddLinks(ISpannable text, MatchOptions mask)
		{
			var added = false;
			var links = text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(Style.URLSpan)));
			foreach (Match match in Regex.Matches(text.ToString(), "(https?://|www\\.)[^\\s<>\"]+[^\\s<>\".,;:!?)]|[\\w.+-]+@[\\w-]+\\.[\\w.]+"))
			{
				var email = match.Value.Contains('@') && !match.Value.Contains("://");
				if (email ? !mask.HasFlag(MatchOptions.EmailAddresses) : !mask.HasFlag(MatchOptions.WebUrls))
					continue;
				if (links.Any(l => text.GetSpanStart(l) < match.Index + match.Length && text.GetSpanEnd(l) > match.Index))
					continue;
				var url = email ? "mailto:" + match.Value : match.Value.StartsWith("www.") ? "http://" + match.Value : match.Value;
				text.SetSpan(new Style.URLSpan(url), match.Index, match.Index + match.Length, SpanTypes.ExclusiveExclusive);
				added = true;
			}
			return added;
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod
	{
	}

	/// <summary>Lets the host tap the links (clickable spans) of a text view.</summary>
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Text.Format
{
	public static class DateFormat
	{
		public static bool Is24HourFormat(Context context) => true;
	}
}

namespace Java.Lang
{
	public sealed class Class : Object
	{
		Class(Type type)
		{
			Type = type;
		}

		internal Type Type { get; }

		public static Class FromType(Type type) => new Class(type);

		/// <summary>The field of that name declared by the class (or a class it derives from).</summary>
		public Reflect.Field GetDeclaredField(string name)
		{
			for (var type = Type; type != null; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
					return new Reflect.Field(field);
			}
			throw new NoSuchFieldException(name);
		}
	}

	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException(string name)
			: base(name)
		{
		}
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		readonly FieldInfo field;

		internal Field(FieldInfo field)
		{
			this.field = field;
		}

		public bool Accessible { get; set; }

		public object Get(object obj) => field.GetValue(obj);

		public void Set(object obj, object value) => field.SetValue(obj, value);
	}
}
