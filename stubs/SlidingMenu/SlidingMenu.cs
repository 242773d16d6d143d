// Stands in for the sliding side menu (SlidingMenuSharp): a layout over the screen's content whose
// menu is shown or hidden by Toggle while sliding is enabled; nothing slides (nothing is drawn).
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SlidingMenuSharp
{
	[Register("slidingmenusharp/SlidingMenu")]
	public class SlidingMenu : FrameLayout
	{
		public SlidingMenu(Context context)
			: base(context)
		{
		}

		public SlidingMenu(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		/// <summary>Whether the user may open the menu.</summary>
		public bool IsSlidingEnabled { get; set; } = true;

		public bool IsMenuShowing { get; private set; }

		/// <summary>Opens the menu, or closes it when it shows; a disabled menu stays closed.</summary>
		public void Toggle()
		{
			IsMenuShowing = IsSlidingEnabled && !IsMenuShowing;
			HostState = IsMenuShowing ? "menu open" : null;
		}
	}
}
