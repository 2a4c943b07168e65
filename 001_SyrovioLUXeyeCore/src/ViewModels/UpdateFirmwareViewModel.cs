/*
 * Runs a firmware transfer screen driven by one state value: ViewStates decides which boolean
 * panel flag is true and, on each change, refreshes the resume text from the update service. The
 * start command hands a fresh cancellation token to the service's begin-or-resume call. Started,
 * progress-tick and finished events from the event aggregator then move the state and the progress
 * value. Stop, cleanup and the device dropping offline cancel the current token; going offline
 * mid-transfer marks the state Broken, and coming back online from Broken starts the transfer
 * again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.FirmwareUpdate;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    class UpdateFirmwareViewModel : ConnectionBaseViewModel
    {
        private readonly IImprovedFirmwareUpdateService _firmwareUpdaterService;
        private readonly IUserDialogs _userDialogs;
        private string _resultMessage;
        private ICommand _startFirmwareUpdateCommand;
        private ICommand _stopFirmwareUpdateCommand;
        private UpdateViewStates _viewStates;
        /// <summary>
        /// Holds the source for the transfer now running, or null when none is running;
        /// StartFirmwareUpdate clears it only if it still points at its own source.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private double _progress;

        public UpdateFirmwareViewModel(IImprovedFirmwareUpdateService firmwareUpdaterService, IUserDialogs userDialogs)
        {
            _firmwareUpdaterService = firmwareUpdaterService;
            _userDialogs = userDialogs;
            ViewStates = UpdateViewStates.FirmwareInfo;

            EventAggregator.Subscribe<UpdateStartedEvent, PackageTransmissionEventArgs>(OnUpdateStarted);
            EventAggregator.Subscribe<UpdateFinishedEvent, PackageTransmissionEventArgs>(OnUpdateFinished);
            EventAggregator.Subscribe<ProgressTickEvent, PackageTransmissionEventArgs>(OnTransferProgress);

            Title = AppResources.FirmWareUpdate;
        }

        public UpdateViewStates ViewStates
        {
            get { return _viewStates; }
            // Every change re-raises the four derived flags so the bound panels follow the new
            // state, and starts a resume-status refresh that is not awaited.
            private set
            {
                _viewStates = value;
                RaisePropertyChanged(nameof(InProgress));
                RaisePropertyChanged(nameof(ShowFirmwareInfo));
                RaisePropertyChanged(nameof(FinishedUpdating));
                RaisePropertyChanged(nameof(UpdatingBroken));
                UpdateResumeStatusAsync();
            }
        }

        public string ResultMessage
        {
            get { return _resultMessage; }
            set
            {
                _resultMessage = value;
                RaisePropertyChanged(nameof(ResultMessage));
            }
        }

        public double Progress
        {
            get { return _progress; }
            // Takes a fraction from 0 to 1 and also rebuilds the percentage text; 0.25 becomes
            // "25.00%" when the culture uses two decimal digits.
            private set
            {
                _progress = value;
                ProgressValueText = string.Format("{0:F}%", _progress * 100d);
                RaisePropertyChanged(nameof(ProgressValueText));
                RaisePropertyChanged(nameof(Progress));
            }
        }

        public string ProgressValueText { get; private set; }
        public string ProgressDescriptionText { get; private set; }

        public string FirmwareVersionText => $"{AppResources.CurrentFirmwareVersion} {CurrentDeviceInfo.FwVersion}\n{AppResources.NewFirmwareVersion} {_firmwareUpdaterService.NewVersion.ToString(3)}";

        public string ResumeText { get; private set; }

        public bool UpdatingBroken => ViewStates == UpdateViewStates.Broken;

        public bool InProgress => ViewStates == UpdateViewStates.InProgress;
        public bool ShowFirmwareInfo => ViewStates == UpdateViewStates.FirmwareInfo;
        public bool FinishedUpdating => ViewStates == UpdateViewStates.FinishedUpdating;

        public ICommand StopFirmwareUpdateCommand => _stopFirmwareUpdateCommand ?? (_stopFirmwareUpdateCommand = new Command(StopFirmwareUpdate));

        /// <summary>
        /// Cancels the running transfer and announces it with UpdateCanceledEvent, then waits one
        /// second under a loading indicator before re-reading the resume status. The indicator is
        /// hidden even if that step fails, and the view returns to the firmware info state in every
        /// case.
        /// </summary>
        private async void StopFirmwareUpdate()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
                EventAggregator.Publish<UpdateCanceledEvent>();
                _userDialogs.ShowLoading();
                await Task.Delay(TimeSpan.FromSeconds(1));
                await UpdateResumeStatusAsync();
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            ViewStates = UpdateViewStates.FirmwareInfo;
        }

        public ICommand StartFirmwareUpdateCommand => _startFirmwareUpdateCommand ?? (_startFirmwareUpdateCommand = new Command(StartFirmwareUpdate));
        
        /// <summary>
        /// Marks the view as in progress before awaiting, so the panel switches at once.
        /// Cancellation ends quietly, while any other error is tracked and shown as the result
        /// message.
        /// </summary>
        private async void StartFirmwareUpdate()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            try
            {
                _cancellationTokenSource = cancellationTokenSource;
                ViewStates = UpdateViewStates.InProgress;
                await _firmwareUpdaterService.BeginOrResumeFirmwareTransferAsync(cancellationTokenSource.Token);
            } catch (TaskCanceledException) { } catch (Exception e) {
                Track.TrackError(e, nameof(UpdateFirmwareViewModel), nameof(StartFirmwareUpdate));
                ResultMessage = AppResources.FwTransmissionError;
            }
            finally
            {
                // A newer run may have replaced the field while this one was awaiting, for example
                // after an Online restart, so only this run's own source is cleared.
                cancellationTokenSource.Dispose();
                if (_cancellationTokenSource == cancellationTokenSource)
                    _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// A TransmissionError of Error keeps the finished state but sets the error message; any
        /// other value counts as success.
        /// </summary>
        private void OnUpdateFinished(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            ViewStates = UpdateViewStates.FinishedUpdating;

            if (packageTransmissionEventArgs.TransmissionError == TransmissionError.Error)
            {
                ResultMessage = AppResources.FwTransmissionError;
                Mvx.Trace("FirmWare transmission ERROR!!!");
            }
            else
            {
                Mvx.Trace("FirmWare transmission OK!");
                ResultMessage = AppResources.FirmwareTransmissionSuccessful;
                ViewStates = UpdateViewStates.FinishedUpdating;
            }
        }

        private void OnTransferProgress(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            // Casting the numerator to double makes the division floating-point: 512 out of 2048
            // gives 0.25. A DataSize of 0 yields Infinity or NaN instead of throwing.
            Progress = (double)packageTransmissionEventArgs.TotalDataTransmited / packageTransmissionEventArgs.DataSize;
        }

        private void OnUpdateStarted(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            ViewStates = UpdateViewStates.InProgress;
        }

        /// <summary>
        /// Cancels any running transfer when the view model is torn down.
        /// </summary>
        public override Task Cleanup()
        {
            _cancellationTokenSource?.Cancel();
            return base.Cleanup();
        }

        protected override void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            // States other than Offline and Online leave the view unchanged.
            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    // Dropping offline mid-transfer cancels it and sets Broken, which the Online
                    // branch uses to resume automatically.
                    if (ViewStates == UpdateViewStates.InProgress)
                    {
                        _cancellationTokenSource?.Cancel();
                        ViewStates = UpdateViewStates.Broken;
                    }
                    else
                        ViewStates = UpdateViewStates.Offline;
                    break;
                case ControllerState.Online:

                    // A Broken transfer restarts with a new token; any other state returns to
                    // firmware info.
                    if (ViewStates == UpdateViewStates.Broken)
                    {
                        StartFirmwareUpdate();
                    }
                    else
                        ViewStates = UpdateViewStates.FirmwareInfo;
                    break;
            }
        }

        public override async void Loaded()
        {
            base.Loaded();
            // Comparing to true treats a missing parameter like false.
            if (ClassParameter?.ShouldStartUpdateImmediately == true)
                StartFirmwareUpdate();
            else
                await UpdateResumeStatusAsync();
        }

        private async Task UpdateResumeStatusAsync()
        {
            // The text appears only above 0.1: 0.05 hides it, while 37.5 is shown as "37.50" in
            // cultures with two decimal digits.
            var transferedPercentage = await _firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
            ResumeText = transferedPercentage > 0.1f ? string.Format(AppResources.FirmWareResumeStatus, transferedPercentage.ToString("F")) : string.Empty;
            RaisePropertyChanged(nameof(ResumeText));
        }

        /// <summary>
        /// Hides the base property with a typed view; it is null when no parameter was passed or
        /// the parameter is of another type.
        /// </summary>
        public new Parameter ClassParameter => base.ClassParameter as Parameter;

        /// <summary>
        /// Always modal, because it passes true to the base.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter() : base(true)
            {
            }

            public bool ShouldStartUpdateImmediately { get; set; }
        }
    }
}
