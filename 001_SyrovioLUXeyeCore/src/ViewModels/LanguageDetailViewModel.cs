/*
 * Wraps a Language as a selectable list item with an upper-cased name and a flag icon file name
 * derived from its culture name.
 */
using System;
using System.Linq;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class LanguageDetailViewModel : ListItemViewModel
    {
        public LanguageDetailViewModel(Language language, Action<ListItemViewModel> selectItemAction)
            : base(selectItemAction)
        {
            Language = language;
            Name = language.Name.ToUpper();
            var countryCode = Language.CultureInfo.Name.ToLower();
            // Example: "de-CH" becomes "flag_ch.png" and "en" becomes "flag_en.png". A hyphenated
            // name needs at least two characters after the first hyphen, or Substring throws.
            ItemIconSource = countryCode.Contains("-") ? "flag_" + countryCode.Substring(countryCode.IndexOf('-') + 1, 2) + ".png" : "flag_" + countryCode + ".png";
        }

        public Language Language { get; private set; }
    }
}
