using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Negates a bool both ways, e.g. to show one view while another is hidden.
    /// </summary>
    public class BoolInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
