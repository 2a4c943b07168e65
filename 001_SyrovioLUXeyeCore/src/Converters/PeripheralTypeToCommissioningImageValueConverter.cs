using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.Device;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Peripheral type to the image file name of the peripheral, e.g. PresenceSensor gives "peripheralpresencesensor.png".
    /// </summary>
    public class PeripheralTypeToCommissioningImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"peripheral{((PeripheralType)value).ToString().ToLowerInvariant()}.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
