/*
 * Image view that draws a filled oval in a chosen colour as its background. Both colour setters,
 * and any ColorDrawable assigned to Background, end in SetColor(Color), which builds a
 * ShapeDrawable with an OvalShape.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Widget;

namespace EventApp.Android.Lib.Utils
{
    public class SelectionCircle : ImageView
    {
        ShapeDrawable circle;

        protected SelectionCircle(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SelectionCircle(Context context) : this(context, null)
        {
        }

        public SelectionCircle(Context context, global::Android.Util.IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SelectionCircle(Context context, global::Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public Color FillColor
        {
            set { SetColor(value); }
        }

        public string FillColorHex
        {
            set { SetColor(value); }
        }

        void SetColor(string color)
        {
            SetColor(Color.Blue);
        }

        void SetColor(Color color)
        {
            // Each call builds a new drawable rather than recolouring the previous one.
            circle = new ShapeDrawable(new OvalShape());
            circle.Paint.Color = color;
            circle.Paint.SetStyle(Paint.Style.Fill);
            Background = circle;
        }

        public override Drawable Background
        {
            get
            {
                return base.Background;
            }

            set
            {
                // A ColorDrawable is replaced by a circle of its colour instead of filling the
                // whole rectangle.
                var colorDrawable = value as ColorDrawable;
                if (colorDrawable != null)
                {
                    // SetColor assigns a ShapeDrawable back to Background, which fails the
                    // ColorDrawable test and reaches base.Background, so this does not loop.
                    SetColor(colorDrawable.Color);
                    return;
                }

                base.Background = value;
            }
        }
    }
}
