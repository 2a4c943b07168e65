/*
 * Maps a device type to its localized product name for display. Switch and Dali have localized
 * names, and any other type falls back to its enum member name. Conversion runs one way only.
 */
using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Device type to its localized product name.
    /// </summary>
    public class DeviceTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed EsmxType; a null value throws when it is unboxed.
            switch ((EsmxType)value)
            {
                case EsmxType.Switch:
                    return AppResources.ESMSName;
                case EsmxType.Dali:
                    return AppResources.ESMDName;
                default:
                    // Any type that has no localized name shows its enum member name without
                    // translation.
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
