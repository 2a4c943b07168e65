using System.Windows.Input;
using Plugin.Settings.Abstractions;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// First-start screen: leads to the privacy agreement and the terms of use and stores their
    /// acceptance, which unlocks the menu (MasterDetailViewModel.IsAgreementAccepted).
    /// </summary>
    [Permission(AppType.User)]
    public class AgreementViewModel : BaseViewModel
    {
        private readonly ISettings _settings;
        private ICommand _iAcceptCommand;
        private ICommand _privacyPolicyCommand;
        private ICommand _termsOfUseCommand;

        public AgreementViewModel(ISettings settings)
        {
            _settings = settings;
            Title = AppResources.PrivacyAgreement;
        }

        public ICommand IAcceptCommand => _iAcceptCommand ?? (_iAcceptCommand = new Command(Accept));

        public ICommand PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand =
            new Command(() => ShowModalViewModel<PrivacyAgreementViewModel>(new PrivacyAgreementViewModel.Parameter(true))));

        public ICommand TermsOfUseCommand => _termsOfUseCommand ?? (_termsOfUseCommand =
            new Command(() => ShowModalViewModel<TermsOfUseViewModel>(new TermsOfUseViewModel.Parameter(true))));

        /// <summary>
        /// The acceptance is stored before the screen closes, so the resumed menu page already
        /// reads it.
        /// </summary>
        private void Accept()
        {
            _settings.AddOrUpdateValue(SettingsKeys.AgreementsAccepted, true);
            Cancel();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
        }
    }
}
