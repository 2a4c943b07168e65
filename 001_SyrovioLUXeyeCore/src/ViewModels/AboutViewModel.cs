/*
 * Reads the localized about HTML when the view model starts and exposes it to the page, with two
 * lazily built commands that push the licences and privacy agreement pages.
 */
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Shows the about text and leads to the licences and the privacy agreement; a load failure
    /// leaves the text empty.
    /// </summary>
    [Permission(AppType.User)]
    public class AboutViewModel : ConnectionBaseViewModel
    {
        private const string AboutResourceName = "Syrovio.LUXeye.Core.Resources.About.html";

        private string _aboutPage = string.Empty;
        private ICommand _goToLicensesCommand;
        private ICommand _goToPrivacyAgreementCommand;

        public AboutViewModel()
        {
            Title = AppResources.About;
        }

        public override void Start()
        {
            base.Start();

            // Nothing raises a property change for AboutPage here, so the page must read it after
            // Start to get the loaded text.
            _aboutPage = LocalizationService.ReadLocalizedResourceText(AboutResourceName);
        }

        public string AboutPage => _aboutPage;

        /// <summary>
        /// A plain push (RequestType.None) puts the page on the topmost navigation, not on the
        /// modal stack the agreement screen uses.
        /// </summary>
        public ICommand GoToLicensesCommand => _goToLicensesCommand ??
            (_goToLicensesCommand = new Command(() => ShowViewModel<LicencesViewModel>()));

        public ICommand GoToPrivacyAgreementCommand => _goToPrivacyAgreementCommand ??
            (_goToPrivacyAgreementCommand = new Command(() => ShowViewModel<PrivacyAgreementViewModel>()));
    }
}
