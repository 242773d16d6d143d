// Stands in for the AndroidX card view, nested scroll view and pull-to-refresh layout (the Support
// library's, under their AndroidX names) and for Android's property animators, which end at once (nothing
// is drawn): an animator set loaded from a resource only keeps its target.
using System;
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
