using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Connection type of a peripheral to its name ("Wireless" or "Wired").
    /// </summary>
    public class PeripheralConnectionTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((PeripheralConnectionType)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
