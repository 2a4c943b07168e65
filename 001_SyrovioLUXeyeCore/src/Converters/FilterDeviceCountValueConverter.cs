using System;
using System.Globalization;
using System.Collections;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// A filter list of project or device ids to its text: no list (no restriction) gives "All", a list gives its count.
    /// </summary>
    public class FilterDeviceCountValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ids = value as ICollection;
            return ids == null ? AppResources.All : ids.Count.ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
