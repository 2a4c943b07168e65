/*
 * Maps the source of a password report to a localized label. FromProject shows the project label,
 * and every other source shows the devices label. Conversion runs one way only, and ConvertBack
 * leaves the source untouched.
 */
using System;
using System.Globalization;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Source of a password report to its localized name.
    /// </summary>
    public class ReportSourceTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ReportSourceType)value == ReportSourceType.FromProject ? AppResources.Project : AppResources.Devices;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
