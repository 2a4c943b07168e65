/*
 * Drives the light control tab for the active controller. The user's light level and
 * on/off/regulation actions are queued as device writes through two ValueSampler instances, and
 * device reports flow back into the bound properties. The samplers are rebuilt whenever the active
 * controller changes, so later writes target the current device. Reads happen in
 * UpdateValuesAsync, which runs on Loaded and on every device state change, and in the two event
 * subscriptions set up in Start. While a write is pending, incoming light level reports update the
 * backing field without notifying the view, so the slider does not jump back during the user's
 * change.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels
{
    [Permission(AppType.User)]
    public class ControlTabViewModel : ConnectionBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Both samplers wrap the current controller's SetAsync delegates and stay null until a
        /// controller is known; OnDeviceLightLevelChanged checks for that.
        /// </summary>
        private ValueSampler<byte> _lightLevelValueSampler;
        private ValueSampler<LightState> _lightStateValueSampler;
        private bool _isLightSensorEnabled;
        /// <summary>
        /// Device reads write this backing field directly, so no write is queued; only the
        /// LightIntensity setter queues writes.
        /// </summary>
        private int _lightIntensity;
        #endregion

        public ControlTabViewModel()
        {
            Title = AppResources.Control;
            // A controller may not exist yet at construction; in that case
            // OnActiveControllerChanged builds the samplers later.
            if (ActiveController != null)
            {
                InitializeSamplers(ActiveController);
            }
        }

        protected override void OnActiveControllerChanged(ActiveDeviceChangedMessage activeDeviceChangedMessage)
        {
            var activeController = activeDeviceChangedMessage.ActiveController;
            InitializeSamplers(activeController);
        }

        private void InitializeSamplers(ILuxEyeController activeController)
        {
            // The fields are replaced outright, so every later write goes through the new
            // controller's SetAsync delegates.
            _lightLevelValueSampler = new ValueSampler<byte>(activeController.LightLevel.SetAsync, 500);
            _lightStateValueSampler = new ValueSampler<LightState>(activeController.LightState.SetAsync, 500);
        }

        #region Properties

        public bool IsOffline => IsCurrentDeviceOffline;

        public bool IsPirEnabled
        {
            get => true;
            set => RaisePropertyChanged(() => IsPirEnabled);
        }

        /// <summary>
        /// The short-circuit keeps ActiveController from being read while the device is offline;
        /// regulation is offered only for DALI controllers.
        /// </summary>
        public bool IsLightRegulationAvailable => !IsCurrentDeviceOffline && ActiveController.Type == Models.Device.EsmxType.Dali;

        public bool IsLightSensorEnabled
        {
            get { return _isLightSensorEnabled; }
            set
            {
                if (_isLightSensorEnabled != value)
                {
                    _isLightSensorEnabled = value;
                    RaisePropertyChanged(() => IsLightSensorEnabled);
                }
            }
        }
        #endregion

        #region Commands

        public ICommand ToggleLightCommand => new Command(ToggleLight);

        public ICommand TogglePirStateCommand => new Command(TogglePirState);

        public ICommand GoToDeviceListCommand
            => new Command(() => ShowAsCleanViewModel<AvailableDevicesListViewModel>());

        public ICommand ToggleLightRegulationStateCommand => new Command(ToggleLightRegulationState);

        public int LightIntensity
        {
            get => _lightIntensity;
            set
            {
                if (_lightIntensity == value)
                {
                    return;
                }

                _lightIntensity = value;

                // User assignments reach the device only through this call; device reads set
                // _lightIntensity directly, so a value read from the device is not written back.
                ChangeLightLevel();
            }
        }

        /// <summary>
        /// With no controller the slider variant is shown; with a controller, DALI gets the slider
        /// and any other type gets plain on/off.
        /// </summary>
        public SliderWheelType ControlType => ActiveController != null ? ActiveController.Type == Models.Device.EsmxType.Dali ? SliderWheelType.OnOffSlider : SliderWheelType.OnOff : SliderWheelType.OnOffSlider;
        #endregion

        #region Methods

        /// <summary>
        /// The new regulation state is not set locally; IsLightSensorEnabled follows once the
        /// device reports it through the regulation status event. When regulation is on, the
        /// current intensity is written as a light level; otherwise the ActivateLightRegulation
        /// state is written.
        /// </summary>
        private void ToggleLightRegulationState()
        {
            if (IsLightSensorEnabled)
            {
                _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
            }
            else
            {
                _lightStateValueSampler.EnqueueWrite(LightState.ActivateLightRegulation);
            }
        }

        protected override async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            await UpdateValuesAsync();
        }

        private async Task UpdateValuesAsync()
        {
            RaisePropertyChanged(() => ControlType);
            RaisePropertyChanged(() => IsOffline);
            RaisePropertyChanged(() => IsLightRegulationAvailable);

            // Offline skips device reads; Online and Demo read the light level before the
            // regulation status, and any other state throws.
            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    break;

                case ControllerState.Online:
                case ControllerState.Demo:
                    await UpdateLightLevelValueAsync();
                    await UpdateLightRegulationStatusAsync();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async Task UpdateLightLevelValueAsync()
        {
            try
            {
                _lightIntensity = await ActiveController.LightLevel.GetAsync();
                RaisePropertyChanged(() => LightIntensity);
            }
            catch (Exception exception)
            {
                Track.TrackError(exception, "ControlTabViewModel", "UpdateLightLevelValueAsync");
                Mvx.Trace(MvxTraceLevel.Error, exception.Message);
            }
        }


        private void TogglePirState()
        {
            IsPirEnabled = !IsPirEnabled;
        }

        private void ChangeLightLevel()
        {
            try
            {
                if (!IsCurrentDeviceOffline)
                {
                    _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
                }
            }
            catch (Exception exception)
            {
                Track.TrackError(exception, "ControlTabViewModel", "ChangeLightLevel");
                Mvx.Trace(MvxTraceLevel.Error, exception.Message);
            }
        }

        private void ToggleLight()
        {
            try
            {
                if (!IsCurrentDeviceOffline)
                {
                    _lightStateValueSampler.EnqueueWrite(LightState.Toggle);
                }
            }
            catch (Exception exception)
            {
                Track.TrackError(exception, "ControlTabViewModel", "ChangeLightLevel");
                Mvx.Trace(exception.Message);
            }
        }

        #endregion

        #region BaseViewModel
        public override void Start()
        {
            base.Start();
            // Light level reports go to OnDeviceLightLevelChanged; regulation status events ignore
            // their payload and trigger a fresh status read.
            EventAggregator.Subscribe<DeviceLightLevelChangedEvent, DeviceLightLevelChangedMessage>(OnDeviceLightLevelChanged);
            EventAggregator.Subscribe<LightRegulationStatusChangedEvent, PcsParameter>(_ => OnLightRegulationStatusChanged());
        }

        public override async void Loaded()
        {
            base.Loaded();
            // Reads are skipped while offline; OnDeviceStateChanged refreshes the values on later
            // state changes.
            if (!IsOffline)
            {
                await UpdateValuesAsync();
            }
        }
        #endregion

        #region Event handlers

        private void OnDeviceLightLevelChanged(DeviceLightLevelChangedMessage message)
        {
            if (_lightLevelValueSampler == null || _lightStateValueSampler == null)
            {
                return;
            }

            _lightIntensity = message.LightLevel;
            // A pending write means the user is mid-change, so the view is not refreshed with the
            // device value; the field still takes that value for the next read.
            if (!_lightLevelValueSampler.IsWritePending && !_lightStateValueSampler.IsWritePending)
            {
                RaisePropertyChanged(() => LightIntensity);
            }
            // Every report calls ResumeWrite on both samplers, whether or not a write was pending.
            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }

        private async void OnLightRegulationStatusChanged()
        {
            await UpdateLightRegulationStatusAsync();
        }

        /// <summary>
        /// Running states turn the sensor switch on; disabled, suspended, error, test and unknown
        /// states turn it off. A value outside these cases leaves the switch unchanged. Failures
        /// are tracked as warnings only.
        /// </summary>
        private async Task UpdateLightRegulationStatusAsync()
        {
            try
            {
                var r = await ActiveController.LiveData.LightRegulationStatus.GetAsync(false);
                switch (r)
                {
                    case LightRegulationState.DisabledByUser:
                    case LightRegulationState.LightOnAndSuspended:
                    case LightRegulationState.LightOffAndSuspended:
                        IsLightSensorEnabled = false;
                        break;

                    case LightRegulationState.LightOffAndRunning:
                    case LightRegulationState.LightOnAndRunning:
                        IsLightSensorEnabled = true;
                        break;

                    case LightRegulationState.Error:
                    case LightRegulationState.PirTestMode:
                    case LightRegulationState.UnknownState:
                        IsLightSensorEnabled = false;
                        break;
                }
                RaisePropertyChanged(() => IsLightRegulationAvailable);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, "ControlTabViewModel", "UpdateLightRegulationStatusAsync");
            }
        }

        #endregion
    }
}
