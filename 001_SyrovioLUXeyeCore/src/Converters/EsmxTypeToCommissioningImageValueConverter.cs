using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.Device;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Device type to the image file name of a commissioning record of that device.
    /// </summary>
    public class EsmxTypeToCommissioningImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((EsmxType)value)
            {
                case EsmxType.Switch:
                    return "esmscommissioningicon.png";
                default:
                    return "esmdcommissioningicon.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
