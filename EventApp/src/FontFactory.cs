using Android.Content;
using Android.Graphics;
namespace EventApp
{
    public static class FontFactory
    {
        /// <summary>
        /// Each field caches one Typeface for the process lifetime; t2, t6 and t9 are never
        /// assigned here. The cache is not locked, so two threads calling at once may each load the
        /// file, with the later assignment kept.
        /// </summary>
        private static Typeface t1, t2, t3, t4, t5, t6, t7, t8, t9;

        public static Typeface GetFontMedium(Context c)
        {
            // The context is used only on the first call.
            return t1 is null ? (t1 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Medium.ttf")) : t1;
        }
        public static Typeface GetFontBold(Context c)
        {
            return t3 is null ? (t3 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Bold.ttf")) : t3;
        }
        public static Typeface GetFontRegular(Context c)
        {
            return t4 is null ? (t4 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Regular.ttf")) : t4;
        }
        public static Typeface GetFontLight(Context c)
        {
            return t5 is null ? (t5 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Light.ttf")) : t5;
        }
        public static Typeface GetFontAwesome(Context c)
        {
            return t7 is null ? (t7 = Typeface.CreateFromAsset(c.Assets, "FontAwesome.otf")) : t7;
        }
        public static Typeface GetFontAwesomeFive(Context c)
        {
            return t8 is null ? (t8 = Typeface.CreateFromAsset(c.Assets, "FontAwesome5.otf")) : t8;
        }
    }
}
