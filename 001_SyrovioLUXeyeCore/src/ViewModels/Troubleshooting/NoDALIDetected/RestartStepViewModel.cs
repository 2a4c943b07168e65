/*
 * A wizard step that restarts the active controller and waits for it to return. The phases are
 * AskToRestart, then Restarting when the user triggers the reboot, then Reconnecting when the
 * controller reports Offline, then Reconnected when it reports Online again, which finishes the
 * step. Controller state events arrive through the event aggregator, so phases advance only in
 * that order. An Online event while still Restarting, or a stray Offline later, is ignored.
 * Skipping sets Skipped and ends the step at once. The owning flow reads Skipped to choose the
 * result text.
 */
using System;
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public class RestartStepViewModel : BaseStepViewModel
    {
        #region Private fields
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly ILuxEyeControllerManager _controllerManager;
        #endregion
        #region Constructor

        public RestartStepViewModel(IEventAggregatorComponent eventAggregator, ILocalizationService localizationService, ILuxEyeControllerManager controllerManager) : base(localizationService)
        {
            _eventAggregator = eventAggregator;
            _controllerManager = controllerManager;
            RestartStepPhases = RestartStepPhases.AskToRestart;
            DescriptionMessage = AppResources.RestartStepDescMessage;
            Title = AppResources.RestartStepTitle;
            // Subscribed for the whole life of the step, on the publisher's thread. OnCleanUp
            // removes the subscription.
            eventAggregator.Subscribe<ControllerStateChangedEvent, ILuxEyeController>(OnDeviceStateChanged, ThreadOption.PublisherThread, false);
        }

        #endregion

        #region Public methods
        public bool IsAskToRestartPhase => RestartStepPhases == RestartStepPhases.AskToRestart;

        public bool IsRestartingPhase => RestartStepPhases == RestartStepPhases.Restarting;

        public bool IsReconnectingPhase => RestartStepPhases == RestartStepPhases.Reconnecting;

        public bool IsReconnectedPhase => RestartStepPhases == RestartStepPhases.Reconnected;

        private RestartStepPhases _restartStepPhases;
        /// <summary>
        /// Each setter call re-raises all four phase flags, because each of them is derived from
        /// this single value.
        /// </summary>
        public RestartStepPhases RestartStepPhases
        {
            get { return _restartStepPhases;}
            set
            {
                _restartStepPhases = value;
                RaisePropertyChanged(nameof(IsReconnectedPhase));
                RaisePropertyChanged(nameof(IsReconnectingPhase));
                RaisePropertyChanged(nameof(IsRestartingPhase));
                RaisePropertyChanged(nameof(IsAskToRestartPhase));
            }
        }

        public bool DaliDevicesFoundAfterRestart
        {
            get; private set;
        }

        private ICommand _restartLuxeyeCommand;
        public ICommand RestartLuxeyeCommand => _restartLuxeyeCommand ?? (_restartLuxeyeCommand = new Command (RestartLuxEyeController));

        private ICommand _skipCommand;
        public ICommand SkipCommand
            => _skipCommand ?? (_skipCommand = new Command(Skip));

        /// <summary>
        /// Skipped must be set before TerminateStep, because completing the step immediately
        /// triggers the owner's check of that flag.
        /// </summary>
        private void Skip()
        {
            Skipped = true;
            TerminateStep();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The phase changes to Restarting before the reboot is requested. This lets the Offline
        /// event caused by the reboot be recognised. The call's task is not awaited, and progress
        /// comes only from the state events.
        /// </summary>
        private void RestartLuxEyeController()
        {
            DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToRestart;
            RestartStepPhases = RestartStepPhases.Restarting;
            try
            {
                _controllerManager.ActiveController.RebootAsync();
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackWarning(ex, GetType().Name, "RestartLuxEyeController");
            }
        }

        /// <summary>
        /// Advances the phases only from the expected predecessor phase. Offline moves Restarting
        /// to Reconnecting, and Online moves Reconnecting to Reconnected and ends the step. Any
        /// other controller state, including Demo, throws ArgumentOutOfRangeException.
        /// </summary>
        void OnDeviceStateChanged(ILuxEyeController controller)
        {
            switch (controller.State)
            {
                case ControllerState.Offline:
                    if (IsRestartingPhase)
                    {
                        RestartStepPhases = RestartStepPhases.Reconnecting;
                    }
                    break;
                case ControllerState.Online:
                    if (IsReconnectingPhase)
                    {
                        RestartStepPhases = RestartStepPhases.Reconnected;
                        // Restores the flow's normal waiting-to-connect message, replacing the
                        // restart message set when the reboot was requested.
                        DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
                        TerminateStep();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        public override void OnCleanUp()
        {
            // Removes every subscription held by this aggregator component, not only the
            // state-change one, before the base cleanup.
            _eventAggregator.UnsubscribeAll();
            base.OnCleanUp();
        }
    }
}
