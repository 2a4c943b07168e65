using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// The device type of a filter to its text: no type (no restriction) gives "All", a type gives its name.
    /// </summary>
    public class FilterDeviceTypeValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var deviceType = value as EsmxType?;
            return deviceType.HasValue
                ? new DeviceTypeToNameConverter().Convert(deviceType.Value, targetType, parameter, culture)
                : AppResources.All;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
