using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Shows the licences of the third-party parts; a load failure only traces and leaves the text
    /// empty.
    /// </summary>
    [Permission(AppType.User)]
    public class LicencesViewModel : ConnectionBaseViewModel
    {
        private const string LicencesResourceName = "Syrovio.LUXeye.Core.Resources.ThirdPartyLicences.html";

        private string _thirdPartyLicences = string.Empty;

        public LicencesViewModel()
        {
            Title = AppResources.Licenses;
        }

        public override void Start()
        {
            base.Start();

            _thirdPartyLicences = LocalizationService.ReadLocalizedResourceText(LicencesResourceName);
        }

        public string ThirdPartyLicences => _thirdPartyLicences;
    }
}
