/*
 * Turns a device's connected flag into the image file name of its connection indicator. Conversion
 * runs one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Whether a device is connected to its connection image.
    /// </summary>
    public class IsConnectedToImageSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; a null value throws when it is unboxed.
            return (bool)value ? "connected.png" : "notconnected.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
