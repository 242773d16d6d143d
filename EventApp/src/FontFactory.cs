using Android.Content;
using Android.Graphics;
namespace EventApp
{
    public static class FontFactory
    {
        /// <summary>
        /// Each field caches one Typeface for the process lifetime. The cache is not locked, so two
        /// threads calling at once may each load the file, with the later assignment kept.
        /// </summary>
        private static Typeface medium, bold, regular, light, fontAwesome, fontAwesomeFive;

        public static Typeface GetFontMedium(Context c)
        {
            // The context is used only on the first call.
            return medium is null ? (medium = Typeface.CreateFromAsset(c.Assets, "OpenSans-Medium.ttf")) : medium;
        }
        public static Typeface GetFontBold(Context c)
        {
            return bold is null ? (bold = Typeface.CreateFromAsset(c.Assets, "OpenSans-Bold.ttf")) : bold;
        }
        public static Typeface GetFontRegular(Context c)
        {
            return regular is null ? (regular = Typeface.CreateFromAsset(c.Assets, "OpenSans-Regular.ttf")) : regular;
        }
        public static Typeface GetFontLight(Context c)
        {
            return light is null ? (light = Typeface.CreateFromAsset(c.Assets, "OpenSans-Light.ttf")) : light;
        }
        public static Typeface GetFontAwesome(Context c)
        {
            return fontAwesome is null ? (fontAwesome = Typeface.CreateFromAsset(c.Assets, "FontAwesome.otf")) : fontAwesome;
        }
        public static Typeface GetFontAwesomeFive(Context c)
        {
            return fontAwesomeFive is null ? (fontAwesomeFive = Typeface.CreateFromAsset(c.Assets, "FontAwesome5.otf")) : fontAwesomeFive;
        }
    }
}
