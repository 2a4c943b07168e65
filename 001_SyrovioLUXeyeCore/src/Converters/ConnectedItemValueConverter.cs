using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Whether a device is the connected one to the background of its row, so the connected device stands out.
    /// </summary>
    public class ConnectedItemValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Styles.CellBackgroundColor : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
