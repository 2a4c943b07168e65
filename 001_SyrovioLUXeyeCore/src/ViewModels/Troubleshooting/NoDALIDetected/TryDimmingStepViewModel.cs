using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    /// <summary>
    /// Lets the user toggle the light from the app, say whether it dimmed and optionally mute the
    /// error.
    /// </summary>
    public class TryDimmingStepViewModel : BaseStepViewModel
    {
        #region Private fields
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly ILuxEyeControllerManager _controllerManager;

        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LightState> _lightStateValueSampler;
        #endregion

        #region Constructor

        public TryDimmingStepViewModel(ILuxEyeControllerManager controllerManager, ILocalizationService localizationService, IEventAggregatorComponent eventAggregator) :
            base(localizationService)
        {
            _eventAggregator = eventAggregator;
            _controllerManager = controllerManager;
            _lightIntensity = 0;

            // Writes go through samplers at 500 so rapid toggles do not flood the controller.
            _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 500);
            _lightStateValueSampler = new ValueSampler<LightState>(ActiveController.LightState.SetAsync, 500);

            DescriptionMessage = AppResources.TryDimmingStepDescMessage;
            Title = AppResources.TryDimmingStepTitle;

            TryDimmingStepPhases = TryDimmingStepPhases.AskingLightControl;
            
            _eventAggregator.Subscribe<ControllerStateChangedEvent, ILuxEyeController>(OnDeviceStateChanged, ThreadOption.PublisherThread, false);
            _eventAggregator.Subscribe<DeviceLightLevelChangedEvent, DeviceLightLevelChangedMessage>(OnDeviceLightLevelChanged, ThreadOption.PublisherThread, false);
        }

        #endregion

        #region Private event handlers

        private async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            switch (controller.State)
            {
                case ControllerState.Offline:
                    break;
                case ControllerState.Online:
                case ControllerState.Demo:
                    // After reconnecting, the shown level is refreshed from the device.
                    await UpdateValuesAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnDeviceLightLevelChanged(DeviceLightLevelChangedMessage message)
        {
            // A level report from the device resumes both samplers, whose writes may be paused.
            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
            // Setting this does not enqueue a write, so a level reported by the device is not
            // echoed back.
            LightIntensity = message.LightLevel;
        }

        #endregion

        #region Private methods

        private async Task UpdateValuesAsync()
        {
            try
            {
                LightIntensity = await ActiveController.LightLevel.GetAsync();
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(TryDimmingStepViewModel), "UpdateValuesAsync");
                Mvx.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, ex.Message);
            }
        }

        private void Toggle()
        {
            // Switches between full and off: any level above 0 goes to 0, and 0 goes to 100.
            LightIntensity = LightIntensity > 0 ? 0 : 100;
            _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
        }
        #endregion

        #region Public properties and methods

        private ILuxEyeController ActiveController
        {
            get { return _controllerManager.ActiveController;}
        }

        public bool IsOn => LightIntensity > 0;
        public bool IsOff => LightIntensity == 0;
        public bool WasErrorMuted {
            get; set;
        }
        public bool DimmingDetected
        {
            get; set;
        }

        private TryDimmingStepPhases _tryDimmingStepPhases;
        public TryDimmingStepPhases TryDimmingStepPhases
        {
            get { return _tryDimmingStepPhases;}
            set
            {
                _tryDimmingStepPhases = value;
                RaisePropertyChanged(nameof(IsAskingLightControl));
                RaisePropertyChanged(nameof(IsAskingToMuteError));
            }
        }

        public bool IsAskingLightControl => TryDimmingStepPhases == TryDimmingStepPhases.AskingLightControl;

        public bool IsAskingToMuteError => TryDimmingStepPhases == TryDimmingStepPhases.AskingToMuteError;
        
        private int _lightIntensity;
        public int LightIntensity
        {
            get
            {
                return _lightIntensity;
            }
            set
            {
                // Returns early when the value is unchanged, so IsOn and IsOff are raised only on
                // a real change.
                if (LightIntensity == value)
                {
                    return;
                }
                _lightIntensity = value;

                RaisePropertyChanged(nameof(IsOn));
                RaisePropertyChanged(nameof(IsOff));
            }
        }

        #region Commands

        private ICommand _toggleCommand;

        public ICommand ToggleCommand => _toggleCommand ?? (_toggleCommand = new Command(Toggle));

        private ICommand _yesICanDimmCommand;
        public ICommand YesICanDimmCommand => _yesICanDimmCommand ?? (_yesICanDimmCommand = new Command(delegate
        {
            // Answering yes does not end the step; it moves to the mute question, and both mute
            // answers then end it.
            DimmingDetected = true;
            TryDimmingStepPhases = TryDimmingStepPhases.AskingToMuteError;
        }));

        private ICommand _noICantDimmCommand;
        public ICommand NoICantDimmCommand => _noICantDimmCommand ?? (_noICantDimmCommand = new Command(delegate
        {
            DimmingDetected = false;
            TerminateStep();
        }));

        private ICommand _noDontMuteCommand;
        public ICommand NoDontMuteCommand => _noDontMuteCommand ?? (_noDontMuteCommand = new Command(TerminateStep));

        private ICommand _yesMuteCommand;
        public ICommand YesMuteCommand => _yesMuteCommand?? (_yesMuteCommand = new Command(delegate
        {
            WasErrorMuted = true;
            TerminateStep();
        }));
        #endregion
        #endregion
    }
}
