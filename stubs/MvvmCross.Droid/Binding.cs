// Stands in for MvvmCross 4.x's Android binding (MvvmCross.Binding.Droid.BindingContext): a binding context
// per activity, fragment or list item, whose layout inflater binds each view from its local:MvxBind
// attribute, "Target Source; Target Converter(Source)", to a dotted property path of the data context. A
// binding follows PropertyChanged of every object on its path; an edit text's Text and a compound button's
// Checked flow back to the source, unless the binding ends in ", Mode=OneWay". Targets: Click (a command), BackgroundColor, TextColor, Visible (a
// bool), else the view's property of that name (Text, Enabled, Checked, ImageUrl, ItemsSource, ItemClick...).
// Converters: NativeColor (MvxColor to an Android colour).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Color.Droid;

namespace MvvmCross.Binding.Droid.BindingContext
{
	public interface IMvxBindingContext
	{
		object DataContext { get; set; }
	}

	public interface IMvxAndroidBindingContext : IMvxBindingContext
	{
		View BindingInflate(int resourceId, ViewGroup viewGroup);
	}

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	public static class MvxBindingContextOwnerExtensions
	{
		public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup) =>
			((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);
	}

	public class MvxAndroidBindingContext : IMvxAndroidBindingContext
	{
		internal const string ResAuto = "http://schemas.android.com/apk/res-auto";
		readonly List<MvxViewBinding> bindings = new List<MvxViewBinding>();
		object dataContext;

		public MvxAndroidBindingContext(Context context, object dataContext)
		{
			Context = context;
			this.dataContext = dataContext;
		}

		public Context Context { get; internal set; }

		/// <summary>A new data context rebinds every view inflated so far.</summary>
		public object DataContext
		{
			get => dataContext;
			set
			{
				dataContext = value;
				foreach (var binding in bindings)
					binding.Bind(value);
			}
		}

		/// <summary>Inflates the layout (into the view group when given) and binds its views.</summary>
		public View BindingInflate(int resourceId, ViewGroup viewGroup)
		{
			var inflater = LayoutInflater.From(Context).CloneInContext(Context);
			inflater.Factory = new Factory(this, inflater);
			return inflater.Inflate(resourceId, viewGroup);
		}

		sealed class Factory : Java.Lang.Object, LayoutInflater.IFactory
		{
			readonly MvxAndroidBindingContext owner;
			readonly LayoutInflater inflater;

			public Factory(MvxAndroidBindingContext owner, LayoutInflater inflater)
			{
				this.owner = owner;
				this.inflater = inflater;
			}

			public View OnCreateView(string name, Context context, IAttributeSet attrs)
			{
				var view = (context as LayoutInflater.IFactory)?.OnCreateView(name, context, attrs) ?? inflater.CreateView(name, null, attrs);
				foreach (var description in (attrs.GetAttributeValue(ResAuto, "MvxBind") ?? "").Split(';').Where(d => d.Trim() != ""))
				{
					var binding = new MvxViewBinding(view, description);
					owner.bindings.Add(binding);
					binding.Bind(owner.dataContext);
				}
				return view;
			}
		}
	}

	/// <summary>One "Target Source" or "Target Converter(Source)" binding of a view.</summary>
	sealed class MvxViewBinding
	{
		static readonly Dictionary<string, Func<object, object>> converters = new Dictionary<string, Func<object, object>>
		{
			["NativeColor"] = value => (value as MvxColor)?.ToAndroidColor(),
		};

		readonly View view;
		readonly string target;
		readonly string[] path;
		readonly Func<object, object> convert;
		readonly List<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();
		object root, value;
		bool applying, oneWay;

		public MvxViewBinding(View view, string description)
		{
			this.view = view;
			var words = description.Trim().Split(new[] { ' ' }, 2);
			target = words[0];
			var options = (words.Length > 1 ? words[1] : "").Split(',');
			var source = options[0].Trim();
			oneWay = options.Skip(1).Any(o => o.Replace(" ", "") == "Mode=OneWay");
			var open = source.IndexOf('(');
			if (open > 0)
			{
				convert = converters[source.Substring(0, open).Trim()];
				source = source.Substring(open + 1).TrimEnd(')', ' ');
			}
			path = source == "" || source == "." ? new string[0] : source.Split('.');
			if (target == "Click")
				view.Click += (sender, e) =>
				{
					if (value is ICommand command && command.CanExecute(null))
						command.Execute(null);
				};
			if (target == "Text" && view is EditText edit)
				edit.TextChanged += (sender, e) => SetSource(edit.Text);
			if (target == "Checked" && view is CompoundButton button)
				button.CheckedChange += (sender, e) => SetSource(e.IsChecked);
		}

		public void Bind(object dataContext)
		{
			root = dataContext;
			Update();
		}

		/// <summary>Walks the path anew (observing each object on it) and sets the target.</summary>
		void Update()
		{
			foreach (var source in observed)
				source.PropertyChanged -= Changed;
			observed.Clear();
			var current = root;
			foreach (var name in path)
			{
				if (current is INotifyPropertyChanged notifying)
				{
					notifying.PropertyChanged += Changed;
					observed.Add(notifying);
				}
				current = current?.GetType().GetProperty(name)?.GetValue(current);
			}
			value = convert == null ? current : convert(current);
			applying = true;
			try
			{
				Apply();
			}
			finally
			{
				applying = false;
			}
		}

		void Changed(object sender, PropertyChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.PropertyName) || path.Contains(e.PropertyName))
				UiThread.Run(Update);
		}

		void Apply()
		{
			switch (target)
			{
				case "Click":
					return;
				case "BackgroundColor":
					if (value is Color background)
						view.SetBackgroundColor(background);
					return;
				case "TextColor":
					if (value is Color text)
						((TextView)view).SetTextColor(text);
					return;
				case "Visible":
					view.Visibility = true.Equals(value) ? ViewStates.Visible : ViewStates.Gone;
					return;
			}
			var property = Property(view.GetType(), target) ?? throw new MissingMemberException(view.GetType().Name, target);
			var type = property.PropertyType;
			property.SetValue(view, type == typeof(string) ? value?.ToString() : value == null && type.IsValueType ? Activator.CreateInstance(type) : value);
		}

		/// <summary>The most derived public property of that name (a view may hide its base's).</summary>
		static PropertyInfo Property(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
				if (type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is PropertyInfo property)
					return property;
			return null;
		}

		void SetSource(object newValue)
		{
			if (applying || oneWay || path.Length == 0)
				return;
			var owner = root;
			foreach (var name in path.Take(path.Length - 1))
				owner = owner?.GetType().GetProperty(name)?.GetValue(owner);
			var property = owner?.GetType().GetProperty(path[path.Length - 1]);
			if (property?.GetSetMethod() != null)
				property.SetValue(owner, newValue);
		}
	}
}
