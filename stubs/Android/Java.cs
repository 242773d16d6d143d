// Stands in for Xamarin.Android's Java.Lang, Java.IO and Java.Util bindings: the base object of every
// bound type, Java's rounding, char sequences, files and locales.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public interface IRunnable
	{
		void Run();
	}

	public interface ICharSequence : IEnumerable<char>
	{
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;

		public String(string value)
		{
			this.value = value ?? "";
		}

		public override string ToString() => value;

		public IEnumerator<char> GetEnumerator() => value.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
	}

	public static class Math
	{
		/// <summary>Java's rounding: half up, to the nearest int.</summary>
		public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language)
		{
			Language = language;
		}

		public string Language { get; }

		public static Locale Default { get; set; } = new Locale("en");
	}
}
