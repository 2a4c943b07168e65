using System.Globalization;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// The device's language, as a .NET culture. Android writes locales as "de_DE"; one .NET
    /// doesn't know falls back to its language alone, then to the invariant culture.
    /// </summary>
    public class LocalizationInfo : ILocalizationInfo
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    return new CultureInfo(androidLocale.Language);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }
    }
}
