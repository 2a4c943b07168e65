using System;
using System.Globalization;
using Syrovio.LUXeye.Core.Models.App;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Whether a date of the filter is shown for its period type: the parameter "From" (the first date) shows for a day and
    /// for a period, "To" (the end date) only for a period; no date shows for all time.
    /// </summary>
    public class FilterPeriodVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var periodType = (PeriodType)value;
            if ((string)parameter == "To")
            {
                return periodType == PeriodType.Period;
            }

            return periodType == PeriodType.Day || periodType == PeriodType.Period;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
