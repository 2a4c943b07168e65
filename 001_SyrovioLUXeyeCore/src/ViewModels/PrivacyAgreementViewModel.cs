/*
 * Shows a privacy agreement as HTML text. Start chooses the user or configuration variant of an
 * embedded resource, reads it through the localization service into a string that PrivacyAgreement
 * exposes, and the read command simply closes the screen.
 */
using System;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;
using System.IO;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class PrivacyAgreementViewModel : ConnectionBaseViewModel
    {
        private string _privacyAgreement;

        public PrivacyAgreementViewModel()
        {
            Title = AppResources.PrivacyAgreement;
        }

        public override void Start()
        {
            base.Start();

            try
            {
                // The resource name depends only on Syrovio.IsUserApp, so the user app and the
                // configuration app show different agreements.
                var resourceName = Syrovio.IsUserApp
                    ? "Syrovio.LUXeye.Core.Resources.PrivacyAgreement_user.html"
                    : "Syrovio.LUXeye.Core.Resources.PrivacyAgreement_config.html";

                string result = string.Empty;
                
                var stream = LocalizationService.GetLocalizedResourceStream(resourceName);
                // A missing resource leaves the text empty instead of failing.
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                    }
                }

                _privacyAgreement = result;
            }
            catch (Exception e)
            {
                // A read error is only traced, and the agreement keeps its previous value, which
                // is null on a first start.
                Mvx.Trace(e.Message);
            }
        }

        public string PrivacyAgreement => _privacyAgreement;

        /// <summary>
        /// False when no parameter was passed.
        /// </summary>
        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;

        public ICommand IReadCommand => _iReadCommand ?? (_iReadCommand = new Command(IRead));

        private ICommand _iReadCommand;
        
        private void IRead()
        {
            Cancel();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
        }
    }
}
