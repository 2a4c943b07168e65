/*
 * A wizard step that guides a wiring check in two phases. First the user says whether the lights
 * are on (CheckLight). Either answer records LightsAreOn and moves to the CheckCable phase. In
 * that phase the instruction text points to the DALI line when the lights are on, or to the power
 * line when they are off. Confirming the wiring finishes the step. The owning flow then evaluates
 * the outcome.
 */
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public class CheckWiringStepViewModel : BaseStepViewModel
    {
        private bool _lightsAreOn;

        public CheckWiringStepViewModel (ILocalizationService localizationService) : base(localizationService)
        {
            Title = AppResources.CheckWiringStepTitle;
            DescriptionMessage = AppResources.CheckWiringStepDescMessage;
            WiringStepPhase = CheckWiringStepPhases.CheckLight;
        }

        /// <summary>
        /// Refreshes the confirm command's CanExecute so it is disabled while busy.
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

        public bool LightsAreOn
        {
            get { return _lightsAreOn;}
            // Raises a change only for CheckWiresMessage, because that text is derived from this
            // flag.
            set
            {   
                _lightsAreOn = value;
                RaisePropertyChanged(nameof(CheckWiresMessage));
            }
        }

        public string CheckWiresMessage
        {
            get { return LightsAreOn ? AppResources.CheckDALIline : AppResources.CheckPowerline; }
        }

        public bool IsCheckLightPhase => WiringStepPhase == CheckWiringStepPhases.CheckLight;

        public bool IsCheckWiringPhase => WiringStepPhase == CheckWiringStepPhases.CheckCable;

        private CheckWiringStepPhases _wiringStepPhase;
        public CheckWiringStepPhases WiringStepPhase
        {
            get { return _wiringStepPhase;}
            // Both phase flags are derived from this value, so each must be re-raised on every
            // change.
            set
            {
                _wiringStepPhase = value;
                RaisePropertyChanged(nameof(IsCheckLightPhase));
                RaisePropertyChanged(nameof(IsCheckWiringPhase));
            }
        }


        private ICommand _lightsAreOnCommand;
        /// <summary>
        /// Both answer commands set the flag before switching phase, so the message is already
        /// correct when the cable phase appears.
        /// </summary>
        public ICommand LightsAreOnCommand =>
            _lightsAreOnCommand ?? (_lightsAreOnCommand = new Command(() =>
            {
                LightsAreOn = true;
                WiringStepPhase = CheckWiringStepPhases.CheckCable;
            }));

        private ICommand _lightsAreOffCommand;
        public ICommand LightsAreOffCommand =>
            _lightsAreOffCommand ?? (_lightsAreOffCommand = new Command(() =>
            {
                LightsAreOn = false;
                WiringStepPhase = CheckWiringStepPhases.CheckCable;
            }));


        private Command _wiresCheckedCommand;
        public Command WiresCheckedCommand
            => _wiresCheckedCommand ?? (_wiresCheckedCommand = new Command (TerminateStep, () => !IsBusy));
        
    }
}
