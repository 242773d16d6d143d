// Stands in for Android.Graphics and its drawables. Nothing is drawn: colours, colour filters and
// shapes are kept as state for the host to show.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public Color(int r, int g, int b)
			: this(r, g, b, 255)
		{
		}

		public Color(int r, int g, int b, int a)
		{
			argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
		}

		public byte A => (byte)(argb >> 24);
		public byte R => (byte)(argb >> 16);
		public byte G => (byte)(argb >> 8);
		public byte B => (byte)argb;

		public static Color White => new Color(-1);
		public static Color Black => new Color(unchecked((int)0xff000000));
		public static Color Blue => new Color(unchecked((int)0xff0000ff));
		public static Color Transparent => new Color(0);

		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

		/// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
		public static Color ParseColor(string colorString)
		{
			// Only the hex forms parse here. Colour names such as "red", which Android's
			// ParseColor accepts, throw ArgumentException.
			if (colorString == null || colorString.Length != 7 && colorString.Length != 9 || colorString[0] != '#'
				|| !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
				throw new ArgumentException("Unknown color");
			return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xff000000 : value)));
		}

		public int ToArgb() => argb;

		public static implicit operator int(Color color) => color.argb;

		public override string ToString() => "#" + argb.ToString("X8");
	}

	public sealed class PorterDuff
	{
		public enum Mode
		{
			SrcIn,
			SrcAtop,
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
	}

	/// <summary>A font by its asset name; nothing is drawn with it.</summary>
	public class Typeface : Java.Lang.Object
	{
		Typeface(string name)
		{
			Name = name;
		}

		internal string Name { get; }

		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
		{
			Color = color;
		}

		internal Color Color { get; }
	}

	public sealed class Bitmap : Java.Lang.Object
	{
	}

	public class Paint : Java.Lang.Object
	{
		public Color Color { get; set; }

		internal Style PaintStyle { get; private set; }

		public void SetStyle(Style style) => PaintStyle = style;

		public enum Style
		{
			Fill,
			Stroke,
			FillAndStroke,
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		internal Color? ColorFilter { get; private set; }

		/// <summary>
		/// The mode is dropped and only the colour is kept, as it is in PorterDuffColorFilter; no
		/// blending takes place.
		/// </summary>
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;

		internal Color? Tint { get; private set; }

		public void SetTint(int tintColor) => Tint = new Color(tintColor);
	}

	public enum ShapeType
	{
		Rectangle = 0,
		Oval = 1,
	}

	/// <summary>A shape with a fill, a stroke and rounded corners, kept as state.</summary>
	public class GradientDrawable : Drawable
	{
		internal ShapeType Shape { get; private set; }
		internal float CornerRadius { get; private set; }
		internal Color? Color { get; private set; }
		internal (int Width, Color Color)? Stroke { get; private set; }

		public void SetShape(ShapeType shape) => Shape = shape;

		public void SetCornerRadius(float radius) => CornerRadius = radius;

		public void SetColor(int argb) => Color = new Color(argb);

		public void SetStroke(int width, int color) => Stroke = (width, new Color(color));
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
	}

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable(Shapes.Shape shape)
		{
			Shape = shape;
		}

		public Shapes.Shape Shape { get; set; }

		public Paint Paint { get; } = new Paint();
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object
	{
	}

	public class OvalShape : Shape
	{
	}
}
