/*
 * Unboxes the value straight to bool, so a null or non-bool input throws instead of converting.
 * ConvertBack returns Binding.DoNothing, so two-way bindings never write text back to the source.
 */
using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Shows a bool as the localized yes or no.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? AppResources.Yes : AppResources.No;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
