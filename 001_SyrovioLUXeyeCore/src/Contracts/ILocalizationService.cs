using System.Collections.Generic;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Services;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Supplies the app's language, its localized strings and language specific file names.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Gets or sets the current language of the app
        /// </summary>
        Language CurrentLanguage { get; set; }

        /// <summary>
        /// Gets a list of all supported languages of the app
        /// </summary>
        IEnumerable<Language> SupportedLanguages { get; }

        /// <summary>
        /// Gets the localized string for the passed identifier
        /// </summary>
        string GetString(string key);

        /// <summary>
        /// Gets the folder name of the current language for subsequential access to a language specific file
        /// </summary>
        /// <param name="fileName">The name of the file without language extension. Only used to specify folder within asset folder</param>
        /// <param name="useDefaultLanguage">If set true, the default language is always used (English)</param>
        /// <returns></returns>
        string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false);
    }
}
