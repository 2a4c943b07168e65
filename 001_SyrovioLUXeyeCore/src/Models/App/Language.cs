using System.Globalization;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// A language the app offers: the name shown in the list and its culture.
    /// </summary>
    public class Language
    {
        public string Name { get; set; }

        public CultureInfo CultureInfo { get; set; }
    }
}
