/*
 * Maps a device configuration type to an image file name for bindings. A true parameter picks the
 * "synch" image, and any type other than Switch or Dali gets the fallback image.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using Syrovio.LUXeye.Core.Models.Device;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    public class ConfigurationTypeToImageValueConverter : MvxValueConverter<EsmxType, string>, IValueConverter
    {
        #region Overrides of MvxValueConverter<EsmxType,string>

        protected override string Convert(EsmxType type, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter counts as false. Any other non-bool parameter makes the cast below
            // throw for Switch and Dali.
            if (parameter == null)
                parameter = false;

            switch (type)
            {
                case EsmxType.Switch:
                    return (bool) parameter ? "esmsconfigurationfileiconsynch.png" : "esmsconfigurationfileicon.png";
                case EsmxType.Dali:
                    return (bool) parameter ? "esmdconfigurationfileiconsynch.png" : "esmdconfigurationfileicon.png";
            }

            return "luxeyedali.png";
        }


        #endregion
    }
}
