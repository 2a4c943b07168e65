/*
 * The final wizard step. It shows the outcome text set by the owning flow and has an end command
 * that finishes the step, after which the flow closes. An optional send-email action is passed
 * through the constructor or set later. The action decides whether a send-email option is offered,
 * and it receives this step when invoked.
 */
using System;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public class ResultStepViewModel : BaseStepViewModel
    {
        public ResultStepViewModel (ILocalizationService localizationService, Action<ResultStepViewModel> sendEmailAction = null) : base(localizationService)
        {
            SendEmailAction = sendEmailAction;
            DescriptionMessage = AppResources.ResultStepDescMessage;
            Title = AppResources.ResultStepTitle;
        }

        private Action<ResultStepViewModel> _sendEmailAction;
        public Action<ResultStepViewModel> SendEmailAction
        {
            get { return _sendEmailAction; }
            // Raises ShowSendEmail on every change, because that flag only reflects whether an
            // action is present.
            set
            {
                _sendEmailAction = value;
                RaisePropertyChanged(nameof(ShowSendEmail));
            }
        }
        
        private ICommand _sendEmailCommand;
        /// <summary>
        /// With no action set, the command does nothing instead of throwing.
        /// </summary>
        public ICommand SendEmailCommand => _sendEmailCommand ?? (_sendEmailCommand = new Command(() => { _sendEmailAction?.Invoke(this); }));


        public bool ShowSendEmail => SendEmailAction != null;

        
        private ICommand _endWizardCommand;
        public ICommand EndWizardCommand => _endWizardCommand ?? (_endWizardCommand = new Command(TerminateStep));
    }
}
