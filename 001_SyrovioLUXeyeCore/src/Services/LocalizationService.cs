using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Services
{
    /// <summary>
    /// Keeps the app's language in the settings and applies it to the strings. English is the
    /// default language and the only one shipped.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        private static readonly Language DefaultLanguage = new Language { Name = "English", CultureInfo = new CultureInfo("en") };

        // One list for all instances, so languages compare by reference.
        private static readonly List<Language> Languages = new List<Language> { DefaultLanguage };

        private readonly ISettings _settings;
        private Language _currentLanguage;

        public LocalizationService(ISettings settings, ILocalizationInfo localizationInfo)
        {
            _settings = settings;

            // A saved choice wins; without one the device's language is taken if offered, else English.
            var savedName = _settings.GetValueOrDefault(SettingsKeys.Language, string.Empty);
            var deviceCulture = localizationInfo.GetCurrentCultureInfo();
            _currentLanguage = Languages.FirstOrDefault(l => l.CultureInfo.Name == savedName)
                               ?? Languages.FirstOrDefault(l => deviceCulture != null && l.CultureInfo.TwoLetterISOLanguageName == deviceCulture.TwoLetterISOLanguageName)
                               ?? DefaultLanguage;
            ApplyCulture(_currentLanguage.CultureInfo);
        }

        public Language CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                _settings.AddOrUpdateValue(SettingsKeys.Language, value.CultureInfo.Name);
                ApplyCulture(value.CultureInfo);
            }
        }

        public IEnumerable<Language> SupportedLanguages => Languages;

        public string GetString(string key)
        {
            return AppResources.ResourceManager.GetString(key, _currentLanguage.CultureInfo);
        }

        /// <summary>
        /// Adds the language code before the extension, e.g. "flag.png" gives "flag_en.png".
        /// </summary>
        public string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false)
        {
            var culture = useDefaultLanguage ? DefaultLanguage.CultureInfo : _currentLanguage.CultureInfo;
            var extension = Path.GetExtension(fileName);
            return fileName.Substring(0, fileName.Length - extension.Length) + "_" + culture.TwoLetterISOLanguageName + extension;
        }

        private static void ApplyCulture(CultureInfo culture)
        {
            AppResources.Culture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
