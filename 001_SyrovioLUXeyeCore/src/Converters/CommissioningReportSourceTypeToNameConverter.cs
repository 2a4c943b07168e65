using System;
using System.Globalization;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Source of a commissioning report to its localized name; also names the sources of a device status report, which
    /// share the project and devices sources.
    /// </summary>
    public class CommissioningReportSourceTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DeviceStatusReportSourceType deviceStatusReportSourceType)
            {
                return new DeviceStatusReportSourceTypeToNameConverter().Convert(deviceStatusReportSourceType, targetType, parameter, culture);
            }

            switch ((CommissioningsReportSourceType)value)
            {
                case CommissioningsReportSourceType.FromProject:
                    return AppResources.Project;
                case CommissioningsReportSourceType.FromDevices:
                    return AppResources.Devices;
                default:
                    return AppResources.Commissionings;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
