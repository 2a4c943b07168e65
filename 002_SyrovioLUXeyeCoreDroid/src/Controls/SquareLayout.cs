/*
 * RelativeLayout that forces itself and its children into a square whose side is the smaller
 * nonzero dimension it is offered. It also exposes the midpoint that subclasses use for touch
 * geometry.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    public class SquareLayout : RelativeLayout
    {
        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        protected SquareLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public SquareLayout(Context context)
            : base(context)
        {
        }

        public SquareLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SquareLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected PointF Center
        {
            // Integer halves of the current size, so a width of 301 gives 150.
            get { return new PointF(Width/2, Height/2); }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);
            
            // With neither size offered, normal measuring is left to the base class.
            if (height == 0 && width == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // If height or width is unset, use the other one
            if (height == 0)
                height = width;
            else if (width == 0)
                width = height;

            // For example, an offer of 400 by 300 becomes 300 by 300, and 400 by 0 becomes 400 by
            // 400.
            if (width > height)
            {
                width = height;
            }
            else
            {
                height = width;
            }

            // Measure the child with a fixed w/h to force them to be square.
            base.OnMeasure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }
    }
}
