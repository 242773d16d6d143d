// Stands in for RoundedImageView: an image view (the rounded corners are not drawn).
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ImageViews.Rounded
{
	[Register("com/makeramen/roundedimageview/RoundedImageView")]
	public class RoundedImageView : ImageView
	{
		public RoundedImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}
