using System;
using System.Globalization;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// A position in decimal degrees with the street address found for it, if any.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string StreetAddress { get; set; }

        /// <summary>
        /// Degrees, minutes and seconds with the hemisphere, e.g. 47.5 gives 47° 30' 0.0" N.
        /// </summary>
        public string HumanReadableLatitude => ToHumanReadable(Latitude, "N", "S");

        public string HumanReadableLongitude => ToHumanReadable(Longitude, "E", "W");

        private static string ToHumanReadable(double value, string positive, string negative)
        {
            var absolute = Math.Abs(value);
            var degrees = Math.Floor(absolute);
            var minutes = Math.Floor((absolute - degrees) * 60);
            var seconds = (absolute - degrees - minutes / 60) * 3600;

            return string.Format(CultureInfo.InvariantCulture, "{0}° {1}' {2:0.0}\" {3}", degrees, minutes, seconds,
                value < 0 ? negative : positive);
        }
    }
}
