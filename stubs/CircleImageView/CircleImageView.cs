// Stands in for Refractored.Controls.CircleImageView: an image view (the round clip is not drawn).
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Refractored.Controls
{
	[Register("refractored/controls/CircleImageView")]
	public class CircleImageView : ImageView
	{
		public CircleImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}
