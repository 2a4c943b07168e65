/*
 * XAML markup extension that turns its Text key into a localized string, using the localization
 * service resolved from the MvvmCross container when the extension is constructed.
 */
using System;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Utils
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly ILocalizationService _localizationService;

        public TranslateExtension()
        {
            _localizationService = Mvx.Resolve<ILocalizationService>();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string instead of a lookup.
            if (Text == null)
            {
                return "";
            }

            return _localizationService.GetString(Text);
        }
    }
}
