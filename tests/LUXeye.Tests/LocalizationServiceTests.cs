/*
 * Checks that choosing a language through LocalizationService sets the resource culture and stores
 * the choice. It uses an in-memory settings store and a device culture fixed to de-DE. A second
 * service built on the same settings must then come back with the same language object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Plugin.Settings.Abstractions;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Services;
using Xunit;

namespace LUXeye.Tests
{
    public class LocalizationServiceTests
    {
        /// <summary>
        /// Dictionary-backed settings let the test read what the service stored and hand it to a
        /// second service.
        /// </summary>
        private class MemorySettings : ISettings
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public T GetValueOrDefault<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) ? (T)v : defaultValue;
            public bool AddOrUpdateValue<T>(string key, T value) { Values[key] = value; return true; }
            public void Remove(string key) => Values.Remove(key);
        }

        /// <summary>
        /// A device culture other than the chosen one, so the "en" asserted below differs from what
        /// the phone reports.
        /// </summary>
        private class DeviceCulture : ILocalizationInfo
        {
            public CultureInfo GetCurrentCultureInfo() => new CultureInfo("de-DE");
        }

        // Language job: the chosen language drives the strings and is kept in the settings.
        [Fact]
        public void ChosenLanguageSetsTheStringsAndIsKept()
        {
            var settings = new MemorySettings();
            var service = new LocalizationService(settings, new DeviceCulture());
            // Reset to the invariant culture first, so the "en" check shows that the setter
            // changed it.
            AppResources.Culture = CultureInfo.InvariantCulture;

            var english = service.SupportedLanguages.Single(l => l.CultureInfo.Name == "en");
            service.CurrentLanguage = english;

            Assert.Equal("en", AppResources.Culture.Name);
            Assert.Equal("en", settings.Values["language"]);
            // Same, not Equal: the service built on the stored settings must hand back the very
            // object the first one listed.
            Assert.Same(english, new LocalizationService(settings, new DeviceCulture()).CurrentLanguage);
        }
    }
}
