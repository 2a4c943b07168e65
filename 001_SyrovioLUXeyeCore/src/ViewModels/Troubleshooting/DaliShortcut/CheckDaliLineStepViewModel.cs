/*
 * A single wizard step that asks the user to check the DALI line wiring. Confirming finishes the
 * step, and the confirmation is disabled while the step is busy.
 */
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliShortcut
{
    public class CheckDaliLineStepViewModel : BaseStepViewModel
    {
        public CheckDaliLineStepViewModel(ILocalizationService localizationService) : base(localizationService)
        {
            DescriptionMessage = AppResources.DaliShortcutCheckWiringStepTitleDescription;
            Title = AppResources.DaliShortcutCheckWiringStepTitle;
        }
        /// <summary>
        /// Refreshes the command's CanExecute on every change, so the confirm button follows the
        /// busy flag.
        /// </summary>
        public override bool IsBusy
        {
            get { return base.IsBusy;}
            set
            {
                base.IsBusy = value;
                WiresCheckedCommand.ChangeCanExecute ();
            }
        }

        public string CheckWiresMessage
        {
            get { return  AppResources.CheckDALIline; }
        }

        private Command _wiresCheckedCommand;
        /// <summary>
        /// Created lazily and cached. The CanExecute predicate is checked again only when IsBusy
        /// raises ChangeCanExecute.
        /// </summary>
        public Command WiresCheckedCommand
            => _wiresCheckedCommand ?? (_wiresCheckedCommand = new Command (TerminateStep, () => !IsBusy));
    }
}
