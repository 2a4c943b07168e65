using System;
using Android.App;
using Android.Support.V4.Content;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Splat;

namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Geometry and images of the slider wheel. Angles are in degrees from straight up (12
    /// o'clock), growing clockwise on screen; the ring runs from startAngle over sliderAngle
    /// degrees, and the rest of the circle is the gap between its two ends.
    /// </summary>
    public static class SliderWheelUtils
    {
        /// <summary>
        /// The reversed wheel shows the checked button image while unchecked and the other way
        /// round; the other types share the images.
        /// </summary>
        public static SliderWheelSkin GetSliderWheelSkin(SliderWheelType type)
        {
            var isReversed = type == SliderWheelType.SaveSlider;
            return new SliderWheelSkin
            {
                SliderBkImage = LoadBitmap(Droid.Resource.Drawable.sliderBk),
                MiddleButtonCheckedImage = LoadBitmap(isReversed ? Droid.Resource.Drawable.buttonUnchecked : Droid.Resource.Drawable.buttonChecked),
                MiddleButtonUncheckedImage = LoadBitmap(isReversed ? Droid.Resource.Drawable.buttonChecked : Droid.Resource.Drawable.buttonUnchecked),
                MiddleButtonPressedImage = LoadBitmap(Droid.Resource.Drawable.buttonPressed),
                StatusBallImage = LoadBitmap(Droid.Resource.Drawable.statusBall)
            };
        }

        /// <summary>
        /// The angle of the touch point seen from the centre, 0 to 360; screen y grows downwards.
        /// Counter-clockwise angles are mirrored.
        /// </summary>
        public static double GetTouchDegrees(float x, float y, float centerX, float centerY, bool clockwise)
        {
            var degrees = Math.Atan2(x - centerX, centerY - y) * 180 / Math.PI;
            if (!clockwise)
            {
                degrees = -degrees;
            }
            return (degrees + 360) % 360;
        }

        public static double GetDistanceBetweenPoints(float x1, float y1, float x2, float y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// startAngle gives minValue, the ring's other end maxValue; an angle in the gap gives the
        /// value of the nearer end.
        /// </summary>
        public static int SliderAngleToValue(int angle, int startAngle, int sliderAngle, int minValue, int maxValue, bool clockwise)
        {
            var offset = Normalize(clockwise ? angle - startAngle : startAngle - angle);
            if (offset > sliderAngle)
            {
                offset = offset - sliderAngle < 360 - offset ? sliderAngle : 0;
            }
            return minValue + (int)Math.Round((double)offset * (maxValue - minValue) / sliderAngle);
        }

        public static int ValueToSliderAngle(int value, int startAngle, int sliderAngle, int minValue, int maxValue, bool clockwise)
        {
            var offset = (int)Math.Round((double)(value - minValue) * sliderAngle / (maxValue - minValue));
            return Normalize(clockwise ? startAngle + offset : startAngle - offset);
        }

        private static int Normalize(int angle)
        {
            return (angle % 360 + 360) % 360;
        }

        private static IBitmap LoadBitmap(int drawableId)
        {
            return ContextCompat.GetDrawable(Application.Context, drawableId).FromNative();
        }
    }
}
