using System;
using System.Globalization;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Signal strength bucket of a found device to its bars image: Level1 gives "signal1.png", Level4 "signal4.png".
    /// </summary>
    public class SignalStrengthToImageSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"signal{(int)(DeviceViewModel.DeviceSignal)value}.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
