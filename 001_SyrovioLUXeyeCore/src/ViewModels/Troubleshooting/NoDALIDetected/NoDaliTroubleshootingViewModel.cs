/*
 * Runs the "no DALI device detected" troubleshooting flow as a chain of steps, driven by
 * OnStepComplete. The flow starts with a dimming test. If dimming works, the error can be muted
 * and the result is shown. If it does not, a wiring check follows. If no device is found after the
 * wiring check, a restart step follows. The outcome of the restart step (skipped, device found or
 * still missing) sets the final message. Finishing the result step closes the flow. While the flow
 * is loaded, it sets a shared connection message on DataContainer and clears it again in Cleanup.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public class NoDaliTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public NoDaliTroubleshootingViewModel (IDeviceErrorService deviceErrorService) : base(deviceErrorService)
        {
            Title = AppResources.Troubleshooting;
            AddStep<TryDimmingStepViewModel>();
        }

        public override void Loaded ()
        {
            base.Loaded ();
            // Set after the base Loaded call. While the flow is active, this text replaces the
            // connection message shown elsewhere.
            DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
        }

        public override Task Cleanup ()
        {
            // Cleared before the base cleanup runs, so the flow-specific message does not persist
            // after the flow ends.
            DataContainer.OnConnectionMessage = string.Empty;
            return base.Cleanup ();
        }

        /// <summary>
        /// async void: exceptions from the awaited calls are caught here and only logged as
        /// warnings. The user sees no error message, and the flow simply stays on its current step.
        /// </summary>
        public override async void OnStepComplete(BaseStepViewModel completedStep)
        {
            try
            {
                if (completedStep is CheckWiringStepViewModel)
                {
                    // A found device goes straight to the result. Otherwise the restart step is
                    // added, so the user is asked to restart before the flow concludes.
                    if (await CheckIfDevicesWasFoundAsync(completedStep))
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultDeviceFoundAfterWiringCheck;
                        ResultStepViewModel.DescriptionMessage = AppResources.ResultDeviceFoundAfterWiringCheck;
                        ShowResult();
                    }
                    else
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultNoDeviceAfterWiringCheck;

                        AddStep<RestartStepViewModel>();
                    }
                }                
                else if (completedStep is TryDimmingStepViewModel)
                {
                    var dimmingStep = (TryDimmingStepViewModel) completedStep;
                    if (dimmingStep.DimmingDetected)
                    {
                        dimmingStep.DescriptionMessage = AppResources.StepResultYesICanDimm;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;

                        if (dimmingStep.WasErrorMuted)
                        {
                            // The mute is sent to the device only when the user agreed in the
                            // dimming step. The result text gains a blank-line-separated note
                            // either way.
                            await _deviceErrorService.MuteErrorAsync(ErrorIndex.DaliUartNoDevice, true);
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrerMutedResultMessage;
                        }
                        else
                        {
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrorNotMutedResultMessage;
                        }

                        ShowResult ();
                    }
                    else
                    {
                        dimmingStep.DescriptionMessage = AppResources.StepResultNoICantDimm;

                        // A failed dimming test leads to the wiring check step.
                        AddStep<CheckWiringStepViewModel>();
                    }
                }
                else if (completedStep is RestartStepViewModel)
                {
                    // ShowResult is called before the messages below are set. The result step's
                    // message is filled in afterwards, including after the awaited error refresh.
                    ShowResult ();
                    var restartStepViewModel = (RestartStepViewModel) completedStep;
                    if (restartStepViewModel.Skipped)
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultSkiped;
                        ResultStepViewModel.DescriptionMessage = AppResources.RestartStepSkipped + "\n\n" + AppResources.ErrorNotFound;
                    }
                    else
                    {
                        var deviceErrors = ActiveController.LiveData.DeviceErrors;
                        // Re-reads the device errors (passing false) before checking the
                        // DaliUartNoDevice flag. The restart outcome therefore reflects the device
                        // state read after reconnecting, not the cached error list used after the
                        // wiring check.
                        await deviceErrors.GetAsync(false);
                        if (deviceErrors.DaliUartNoDevice)
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultNoDeviceAfterRestart;
                            ResultStepViewModel.DescriptionMessage = AppResources.ResultNoDeviceFoundAfterRestart;
                        }
                        else
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultDeviceFoundAfterRestart;
                            ResultStepViewModel.DescriptionMessage = AppResources.ResultDeviceFoundAfterRestart;
                        }
                    }
                }
                else if (completedStep is ResultStepViewModel)
                {
                    Close();
                }
            }
            catch (Exception exception)
            {
                Track.TrackWarning (exception, nameof (NoDaliTroubleshootingViewModel), nameof (OnStepComplete));    
            }
        }

        /// <summary>
        /// Synchronous despite the Task return type. It checks the cached error list of the error
        /// service, wraps the answer with Task.FromResult, and returns false if the lookup throws.
        /// </summary>
        private Task<bool> CheckIfDevicesWasFoundAsync(BaseStepViewModel currentStep)
        {
            try
            {
                return Task.FromResult(!_deviceErrorService.Errors.Contains(ErrorIndex.DaliUartNoDevice));
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackWarning (ex, nameof (NoDaliTroubleshootingViewModel), nameof (CheckIfDevicesWasFoundAsync));
                return Task.FromResult(false);
            }
            finally
            {
                // Runs whatever the outcome, so the step's busy flag is always cleared and its
                // commands become usable again.
                currentStep.IsBusy = false;
            }
        }
    }
}
