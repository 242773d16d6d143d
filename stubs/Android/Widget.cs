// Stands in for Android.Widget (and Android.Database's data set observer, Android.Text's change
// arguments): text, image, button and layout views that keep their state; lists that create and bind
// their item views through their adapter; toasts, which are recorded for the host to show.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register("android/widget/TextView")]
	public class TextView : View
	{
		string text = "";

		public TextView(Context context)
			: base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		/// <summary>Takes the android: text, hint and textColor attributes.</summary>
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			if (attrs == null)
				return;
			text = ResourceTable.Text(attrs.GetAttributeValue(ResourceTable.AndroidNs, "text")) ?? "";
			Hint = ResourceTable.Text(attrs.GetAttributeValue(ResourceTable.AndroidNs, "hint"));
			TextColor = ResourceTable.Color(attrs.GetAttributeValue(ResourceTable.AndroidNs, "textColor"));
		}

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		/// <summary>Setting the text raises TextChanged, as a text watcher on Android sees it.</summary>
		public virtual string Text
		{
			get => text;
			set
			{
				var before = text;
				text = value ?? "";
				formatted = null;
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text, 0, before.Length, text.Length));
			}
		}

		public virtual string Hint { get; set; }

		public enum BufferType
		{
			Normal,
			Spannable,
			Editable,
		}

		Java.Lang.ICharSequence formatted;

		/// <summary>Styled text: its plain text is the view's text, its spans are kept.</summary>
		public Java.Lang.ICharSequence TextFormatted
		{
			get => formatted ?? new Java.Lang.String(Text);
			set
			{
				Text = value?.ToString();
				formatted = value;
			}
		}

		/// <summary>
		/// The buffer type is ignored, so the text is stored as given; Android uses it to decide
		/// whether the text is kept as spannable or editable.
		/// </summary>
		public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;

		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

		public Android.Text.Layout Layout => new Android.Text.Layout(Text);

		public int LineCount => Layout.LineCount;

		public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }

		/// <summary>
		/// Unlike Android, which keeps the text on one line, this stub's SetSingleLine has an empty
		/// body, so the flag changes nothing, not even LineCount.
		/// </summary>
		public void SetSingleLine(bool singleLine)
		{
		}

		/// <summary>
		/// SetMaxLines has an empty body here, so nothing is capped, whereas Android limits the
		/// view's height to that many lines.
		/// </summary>
		public void SetMaxLines(int maxLines)
		{
		}

		internal Color? TextColor { get; private set; }

		public void SetTextColor(Color color) => TextColor = color;

		internal Typeface Typeface { get; private set; }

		/// <summary>
		/// Only the typeface is kept and the style argument is dropped, while Android applies the
		/// style, faking bold or italic when the typeface lacks them.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
	}

	[Register("android/widget/EditText")]
	public class EditText : TextView
	{
		public EditText(Context context)
			: base(context)
		{
		}

		public EditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	[Register("android/widget/Button")]
	public class Button : TextView
	{
		public Button(Context context)
			: base(context)
		{
		}

		public Button(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	[Register("android/widget/CompoundButton")]
	public abstract class CompoundButton : Button
	{
		protected CompoundButton(Context context)
			: base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			Checked = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "checked") == "true";
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		bool isChecked;

		public virtual bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		/// <summary>A tap toggles the state, then runs the click listeners.</summary>
		public override bool PerformClick()
		{
			Checked = !Checked;
			base.PerformClick();
			return true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	[Register("android/widget/CheckBox")]
	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context)
			: base(context)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	[Register("android/widget/ImageView")]
	public class ImageView : View
	{
		public ImageView(Context context)
			: base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		/// <summary>Takes the android:src attribute.</summary>
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			if (attrs != null)
				SetImageDrawable(ResourceTable.Drawable(attrs.GetAttributeValue(ResourceTable.AndroidNs, "src")));
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public Drawable Drawable { get; private set; }

		/// <summary>What the image shows: a resource name, or the URL that an image loader was given.</summary>
		internal string Source { get; private set; }

		internal Color? ColorFilter { get; private set; }

		public virtual void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
			Source = (drawable as ResourceDrawable)?.Name ?? (drawable as ColorDrawable)?.Color.ToString();
		}

		public virtual void SetImageResource(int resId) => SetImageDrawable(Context.Resources.GetDrawable(resId));

		public virtual void SetImageURI(Android.Net.Uri uri)
		{
			Drawable = null;
			Source = uri?.ToString();
		}

		/// <summary>
		/// This enum defines only FitCenter, whereas Android's ScaleType has several more values.
		/// </summary>
		public enum ScaleType
		{
			FitCenter = 3,
		}

		/// <summary>
		/// SetScaleType has an empty body here, so the choice is not kept, while Android rescales
		/// the image by it.
		/// </summary>
		public void SetScaleType(ScaleType scaleType)
		{
		}

		public void SetColorFilter(Color color) => ColorFilter = color;

		/// <summary>
		/// Only a PorterDuffColorFilter's color is kept; any other filter, or null, leaves
		/// ColorFilter null, whereas Android applies whatever filter it is given.
		/// </summary>
		public void SetColorFilter(ColorFilter cf) => ColorFilter = (cf as PorterDuffColorFilter)?.Color;
	}

	[Register("android/widget/ProgressBar")]
	public class ProgressBar : View
	{
		public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }

		public ProgressBar(Context context)
			: base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	[Register("android/widget/ScrollView")]
	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	[Register("android/widget/LinearLayout")]
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context)
			: base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	/// <summary>Later children lie on top: a child is covered by a later one that shows a fragment.</summary>
	[Register("android/widget/FrameLayout")]
	public class FrameLayout : ViewGroup
	{
		internal override bool IsChildShown(View child)
		{
			for (int i = IndexOfChild(child) + 1; i < ChildCount; i++)
				if (GetChildAt(i).Visibility == ViewStates.Visible && GetChildAt(i).ShowsFragment)
					return false;
			return true;
		}

		public FrameLayout(Context context)
			: base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	[Register("android/widget/RelativeLayout")]
	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context)
			: base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}
	}

	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool IsEnabled(int position);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual int GetItemViewType(int position) => 0;

		public virtual bool IsEnabled(int position) => true;

		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);

		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in observers.ToArray())
				observer.OnChanged();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	/// <summary>Shows every item of its adapter: on a new adapter or a data change it lays out again on
	/// the UI thread, asking the adapter for each item's view (passing the old view at that place when
	/// its view type matches, as a recycled view).</summary>
	[Register("android/widget/ListView")]
	public class ListView : AdapterView
	{
		readonly Observer observer;
		readonly Dictionary<View, int> viewTypes = new Dictionary<View, int>();
		IListAdapter adapter;
		bool layoutPending;

		public ListView(Context context)
			: this(context, null)
		{
		}

		public ListView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public ListView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			observer = new Observer(this);
		}

		public virtual IListAdapter Adapter
		{
			get => adapter;
			set
			{
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				adapter?.RegisterDataSetObserver(observer);
				RequestLayout();
			}
		}

		void RequestLayout()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			ActivityThread.Post(Layout);
		}

		void Layout()
		{
			layoutPending = false;
			var old = new List<View>();
			for (int i = 0; i < ChildCount; i++)
				old.Add(GetChildAt(i));
			var oldTypes = new Dictionary<View, int>(viewTypes);
			viewTypes.Clear();
			RemoveAllViews();
			for (int i = 0; adapter != null && i < adapter.Count; i++)
			{
				var type = adapter.GetItemViewType(i);
				var view = adapter.GetView(i, i < old.Count && oldTypes[old[i]] == type ? old[i] : null, this);
				(view.Parent as ViewGroup)?.RemoveView(view);
				AddView(view);
				viewTypes[view] = type;
			}
		}

		sealed class Observer : DataSetObserver
		{
			readonly ListView list;

			public Observer(ListView list)
			{
				this.list = list;
			}

			public override void OnChanged() => list.RequestLayout();
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Context and duration are ignored; Show only records the text, while Android displays it
		/// for a short or long time.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

		public virtual void Show() => ActivityThread.Record("toast: " + text);
	}
}

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}
}
