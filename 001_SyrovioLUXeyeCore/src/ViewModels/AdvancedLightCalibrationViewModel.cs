/*
 * Drives an advanced light-calibration screen. On Start it records whether light regulation was
 * running, seeds the level from the stored regulation value, listens for device light-level
 * messages, and starts a device calibration while a loading dialog is shown. Saving writes the
 * level back to the regulation value. Cleanup turns regulation back on if it had been running, and
 * tells the caller's close callback whether a save happened.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class AdvancedLightCalibrationViewModel : LightLevelViewModel
    {
        /// <summary>
        /// Forwards light-state writes to the controller. Its pending flag is checked together with
        /// the base level sampler before device updates are shown on screen.
        /// </summary>
        private readonly ValueSampler<LightState> _lightStateValueSampler;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// True only when the status read at Start was LightOnAndRunning or LightOffAndRunning;
        /// Cleanup reads it to turn regulation back on.
        /// </summary>
        private bool _isLightRegulationOn;

        public AdvancedLightCalibrationViewModel(IUserDialogs userDialogs) : base()
        {
            Title = AppResources.AdvancedCalibration;
            _userDialogs = userDialogs;
            _lightStateValueSampler = new ValueSampler<LightState>(ActiveController.LightState.SetAsync, 500);
        }

        /// <summary>
        /// Hides the base parameter behind the concrete type; the cast throws if a non-null
        /// parameter of another type was passed in.
        /// </summary>
        public new Parameter ClassParameter => (Parameter)base.ClassParameter;

        private PcsParameter<ushort> RegulationValue => ActiveController.Configuration.ConfigParameters.RegulationValue;

        private PcsParameter<LightRegulationState> LightRegulationStatus => ActiveController.LiveData.LightRegulationStatus;

        public override async void Start()
        {
            base.Start();

            // Not awaited, so the flag may be set only after the lines below have run.
            StoreLightRegulationState();
            LightLevel = RegulationValue.Value;
            EventAggregator.Subscribe<DeviceLightLevelChangedEvent, DeviceLightLevelChangedMessage>(OnDeviceLightLevelChanged);
            await SendAutoCalibrateAsync();
        }

        private async Task SendAutoCalibrateAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                await ActiveController.StartCalibrationAsync();

                // Polls at most 10 times, one second apart, so the dialog stays up for roughly ten
                // seconds at most. It stops early once the status is no longer CalibrationRunning.
                int i = 0;
                while (i < 10)
                {
                    await Task.Delay(1000);
                    LightRegulationState state = await LightRegulationStatus.GetAsync(true);

                    if (state != LightRegulationState.CalibrationRunning)
                    {
                        break;
                    }

                    i++;
                }
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackWarning(ex, nameof(AdvancedLightCalibrationViewModel), nameof(SendAutoCalibrateAsync));

                _userDialogs.Alert("Failed to Send Auto Calibrate");
            }
            finally
            {
                // Runs on success, failure or timeout, so the loading dialog is always hidden.
                _userDialogs.HideLoading();
            }
        }

        private async void StoreLightRegulationState()
        {
            try
            {
                var state = await LightRegulationStatus.GetAsync();
                if (state == LightRegulationState.LightOnAndRunning ||
                    state == LightRegulationState.LightOffAndRunning)
                {
                    _isLightRegulationOn = true;
                }
                else
                {
                    _isLightRegulationOn = false;
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(AdvancedLightCalibrationViewModel), nameof(StoreLightRegulationState));
            }
        }

        private void OnDeviceLightLevelChanged(DeviceLightLevelChangedMessage message)
        {
            // Sets the backing field rather than the LightLevel property, and tells the view only
            // when neither sampler has a write pending.
            _lightLevel = message.LightLevel;
            if (!LightLevelValueSampler.IsWritePending && !_lightStateValueSampler.IsWritePending)
            {
                RaisePropertyChanged(() => LightLevel);
            }

            // Both samplers are resumed on every device update, whether or not the view was
            // notified.
            LightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }

        public override Task Cleanup()
        {
            if (_isLightRegulationOn)
            {
                _lightStateValueSampler.EnqueueWrite(LightState.ActivateLightRegulation);
            }

            // Tells the opener whether Save ran; the parameter and its callback may each be null.
            ClassParameter?.OnClose?.Invoke(ClassParameter.ChangeIsSaved);
            return base.Cleanup();
        }

        protected override Task<bool> SaveImplAsync()
        {
            // Marked before the write is attempted.
            ClassParameter.ChangeIsSaved = true;

            // Sets a floor of 10, so a level of 4 is stored as 10 and a level of 25 as 25.
            var graterLightLevel = LightLevel >= 10 ? LightLevel : 10;
            return RegulationValue.SetAsync((ushort)graterLightLevel);
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }

            public Action<bool> OnClose { get; set; }

            public bool ChangeIsSaved { get; set; }

        }
    }
}
