// Stand-in for MvvmCross 4.x MvxColor (MvvmCross.Platform.UI): a platform-neutral RGBA colour.
namespace MvvmCross.Platform.UI
{
    public class MvxColor
    {
        /// <summary>Parameter names match the properties, so JSON holding R, G, B and A reads back.</summary>
        public MvxColor(int r, int g, int b, int a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
        public int A { get; }
    }
}
