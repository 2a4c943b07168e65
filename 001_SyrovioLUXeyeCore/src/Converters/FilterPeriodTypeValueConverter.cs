/*
 * Maps the period type of a filter to its localized label. Day and Period have their own labels,
 * and any other value reads as All. Conversion runs one way only, and ConvertBack leaves the
 * source untouched.
 */
using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// The period type of a filter to its localized name.
    /// </summary>
    public class FilterPeriodTypeValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((PeriodType)value)
            {
                case PeriodType.Day:
                    return AppResources.Day;
                case PeriodType.Period:
                    return AppResources.Period;
                // Every period type other than Day and Period shows the All label.
                default:
                    return AppResources.All;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
