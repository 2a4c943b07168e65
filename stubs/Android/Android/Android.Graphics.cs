// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colours, points
// and drawables (a resource drawable knows its name; there are no image files, so it has no
// intrinsic size).
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public byte A => (byte)(Argb >> 24);

        public byte R => (byte)(Argb >> 16);

        public byte G => (byte)(Argb >> 8);

        public byte B => (byte)Argb;

        public int ToArgb() => Argb;

        public static Color Transparent => new Color(0);

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color Argb32(int a, int r, int g, int b) => new Color((a << 24) | (r << 16) | (g << 8) | b);
    }

    public class PointF : Java.Lang.Object
    {
        public float X;
        public float Y;

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            Mode()
            {
            }

            public static Mode SrcIn { get; } = new Mode();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(string name = null)
        {
            Name = name;
        }

        /// <summary>
        /// The drawable resource it was loaded from, if any.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// -1: no intrinsic size, as Android reports for drawables without a bitmap.
        /// </summary>
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public Color? ColorFilter { get; private set; }

        public Drawable Mutate() => this;

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
