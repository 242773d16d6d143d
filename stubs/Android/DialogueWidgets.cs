// Stands in for the AndroidX card view, nested scroll view and pull-to-refresh layout (the Support
// library's, under their AndroidX names) and for Android's property animators, which end at once (nothing
// is drawn): an animator set loaded from a resource only keeps its target.
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
	[Register("androidx/cardview/widget/CardView")]
	public class CardView : FrameLayout
	{
		public CardView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}

namespace AndroidX.Core.Widget
{
	[Register("androidx/core/widget/NestedScrollView")]
	public class NestedScrollView : FrameLayout
	{
		public NestedScrollView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
	[Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
	public class SwipeRefreshLayout : Android.Support.V4.Widget.SwipeRefreshLayout
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object
	{
		public virtual void SetTarget(Java.Lang.Object target) => Target = target;

		internal Java.Lang.Object Target { get; private set; }

		public virtual void Start()
		{
		}
	}

	public class AnimatorSet : Animator
	{
	}

	public static class AnimatorInflater
	{
		public static Animator LoadAnimator(Context context, int id) => new AnimatorSet();
	}
}

namespace Android.Widget
{
	/// <summary>A tap checks the button (it stays checked when tapped again).</summary>
	[Register("android/widget/RadioButton")]
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		/// <summary>
		/// When the button is already checked, this returns true without calling base.PerformClick,
		/// so its click listeners don't run. On Android, a tap on a checked radio button still
		/// reaches its click listener.
		/// </summary>
		public override bool PerformClick() => Checked || base.PerformClick();
	}

	/// <summary>Keeps one of its radio buttons checked and reports the checked one's id.</summary>
	[Register("android/widget/RadioGroup")]
	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public int CheckedRadioButtonId { get; private set; } = -1;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if (child is RadioButton radio)
			{
				// A checked button added here only sets the id, and buttons checked earlier stay
				// checked. Android's RadioGroup unchecks the previously checked button when a
				// checked one is added.
				if (radio.Checked)
					CheckedRadioButtonId = radio.Id;
				radio.CheckedChange += (sender, e) =>
				{
					if (!e.IsChecked)
						return;
					CheckedRadioButtonId = radio.Id;
					for (int i = 0; i < ChildCount; i++)
						if (GetChildAt(i) is RadioButton other && other != radio)
							other.Checked = false;
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(radio.Id));
				};
			}
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}
	}
}

namespace Android.Content.Res
{
	public class ColorStateList : Java.Lang.Object
	{
		ColorStateList(Android.Graphics.Color color)
		{
			DefaultColor = color;
		}

		public Android.Graphics.Color DefaultColor { get; }

		public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
	}
}

namespace Android.Views.Accessibility
{
	public enum EventTypes
	{
		ViewFocused = 8,
	}
}

namespace Android.Views
{
	/// <summary>Nothing is laid out or drawn: the listeners added are called once on the UI thread's next
	/// turn, as after the next layout pass; scrolls are reported by the views that scroll.</summary>
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly System.Collections.Generic.List<object> listeners = new System.Collections.Generic.List<object>();

		public interface IOnPreDrawListener
		{
			bool OnPreDraw();
		}

		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout();
		}

		public interface IOnScrollChangedListener
		{
			void OnScrollChanged();
		}

		void Add(object listener, Action call)
		{
			listeners.Add(listener);
			Android.App.ActivityThread.Post(() =>
			{
				if (listeners.Contains(listener))
					call();
			});
		}

		public void AddOnPreDrawListener(IOnPreDrawListener listener) => Add(listener, () => listener.OnPreDraw());

		public void RemoveOnPreDrawListener(IOnPreDrawListener listener) => listeners.Remove(listener);

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => Add(listener, listener.OnGlobalLayout);

		public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);

		public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => listeners.Add(listener);

		public void RemoveOnScrollChangedListener(IOnScrollChangedListener listener) => listeners.Remove(listener);

		internal void DispatchScrollChanged()
		{
			foreach (var listener in listeners.OfType<IOnScrollChangedListener>().ToList())
				listener.OnScrollChanged();
		}
	}
}

namespace Android.Webkit
{
	public enum MixedContentHandling
	{
		AlwaysAllow = 0,
		NeverAllow = 1,
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		public MixedContentHandling MixedContentMode { get; set; }

		public void SetSupportZoom(bool support)
		{
		}
	}
}
