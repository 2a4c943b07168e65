// Stand-in for Mono.Android's Java.Util.Locale: the device's locale follows the host's LANG
// (for example "de_DE.UTF-8"); without one it is en_US, Android's default.
using System;

namespace Java.Util
{
    public sealed class Locale : Lang.Object
    {
        Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public static Locale Default
        {
            get
            {
                var lang = System.Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                var name = lang.Split('.', '@')[0];
                if (name.Length < 2 || name == "C" || name == "POSIX")
                    return new Locale("en", "US");
                var parts = name.Split('_');
                return new Locale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].ToUpperInvariant() : string.Empty);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}
