using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Shows the terms of use; opened modally (from the agreement) it offers "I read", which closes
    /// it. A load failure only traces and leaves the text empty.
    /// </summary>
    [Permission(AppType.User)]
    public class TermsOfUseViewModel : ConnectionBaseViewModel
    {
        private const string TermsOfUseResourceName = "Syrovio.LUXeye.Core.Resources.TermsOfUse.html";

        private string _termsOfUse = string.Empty;
        private ICommand _iReadCommand;

        public TermsOfUseViewModel()
        {
            Title = AppResources.TermsOfUse;
        }

        public override void Start()
        {
            base.Start();

            _termsOfUse = LocalizationService.ReadLocalizedResourceText(TermsOfUseResourceName);
        }

        public string TermsOfUse => _termsOfUse;

        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;

        public ICommand IReadCommand => _iReadCommand ?? (_iReadCommand = new Command(Cancel));

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
        }
    }
}
