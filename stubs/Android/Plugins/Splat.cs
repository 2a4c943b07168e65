// Stand-in for Splat's Android part (Splat.Drawing on Android): bitmaps to and from Android
// drawables.
using System;
using Android.Graphics.Drawables;

namespace Splat
{
    public static class BitmapMixins
    {
        public static Drawable ToNative(this IBitmap bitmap)
        {
            return ((DrawableBitmap)bitmap).Inner;
        }

        public static IBitmap FromNative(this Drawable drawable, bool copy = false)
        {
            // Ignores copy and wraps the same drawable; Splat copies it when asked.
            return new DrawableBitmap(drawable);
        }

        sealed class DrawableBitmap : IBitmap
        {
            public DrawableBitmap(Drawable inner)
            {
                Inner = inner;
            }

            public Drawable Inner { get; }

            public float Width => Inner.IntrinsicWidth;

            public float Height => Inner.IntrinsicHeight;

            public void Dispose()
            {
                Inner.Dispose();
            }
        }
    }
}
