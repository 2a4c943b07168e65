using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Synchronisation mode of a network member to its image; the parameter names the state shown ("DevicePresenceState" for
    /// presence detection, "DeviceButtonState" for the push button), e.g. FullySynched of the button gives
    /// "devicebuttonstate_fullysynched.png".
    /// </summary>
    public class NetworkStateImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{((string)parameter).ToLowerInvariant()}_{((SynchType)value).ToString().ToLowerInvariant()}.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
