using Android.Content;
using Android.Util;
using Android.Widget;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// An image view the user can pinch to zoom, up to the largest zoom set.
    /// </summary>
    public class TouchImageView : ImageView
    {
        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public float MaxZoom { get; private set; } = 3f;

        public void SetMaxZoom(float max)
        {
            MaxZoom = max;
        }
    }
}
