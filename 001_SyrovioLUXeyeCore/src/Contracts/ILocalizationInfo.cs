/*
 * Supplies the current CultureInfo to shared localization code.
 */
using System.Globalization;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILocalizationInfo
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
