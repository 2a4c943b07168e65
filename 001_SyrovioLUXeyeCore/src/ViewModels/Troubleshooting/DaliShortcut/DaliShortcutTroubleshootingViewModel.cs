/*
 * Runs the troubleshooting flow for a DALI short-circuit error. The flow first asks the user to
 * try dimming with the shared TryDimmingStepViewModel. If dimming works, the error can optionally
 * be muted and the result is shown. If it does not, a CheckDaliLineStepViewModel step is added,
 * and after it the live error list decides which result message appears. The flow is driven
 * entirely from OnStepComplete, which branches on the type of the step that just finished.
 */
using System;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliShortcut
{
    class DaliShortcutTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliShortcutTroubleshootingViewModel(IDeviceErrorService deviceErrorService) : base(deviceErrorService)
        {
            Title = AppResources.Troubleshooting;
            AddStep<NoDALIDetected.TryDimmingStepViewModel>();
        }

        /// <summary>
        /// async void, so the try/catch below is the only place where failures, including a failed
        /// mute call, are handled. Any exception puts its message into the result step and shows
        /// it.
        /// </summary>
        public override async void OnStepComplete(BaseStepViewModel completedStep)
        {
            try
            {
                if (completedStep is CheckDaliLineStepViewModel)
                {
                    // The wiring check is judged by whether the DaliUartShortcut error is still
                    // listed after the user confirms the wiring. Both outcomes end in the result
                    // step and differ only in the message.
                    if (!(_deviceErrorService.IsErrorPresent(ErrorIndex.DaliUartShortcut)))
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultShortCutSolvedAfterWiringCheck;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutSolvedAfterWiringCheck;
                        ShowResult();
                    }
                    else
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                        ShowResult();

                    }
                }
                else if (completedStep is NoDALIDetected.TryDimmingStepViewModel)
                {
                    if (((NoDALIDetected.TryDimmingStepViewModel)completedStep).DimmingDetected)
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultYesICanDimm;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;

                        // Muting is applied only here, after the dimming step has recorded the
                        // user's choice. The result text then gets a paragraph, separated by a
                        // blank line, saying whether the error was muted.
                        if (((NoDALIDetected.TryDimmingStepViewModel)completedStep).WasErrorMuted)
                        {
                            await _deviceErrorService.MuteErrorAsync(ErrorIndex.DaliUartShortcut, true);
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrerMutedResultMessage;
                        }
                        else
                        {
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrorNotMutedResultMessage;
                        }

                        ShowResult();
                    }
                    else
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultNoICantDimm;
                        // When the user cannot dim, the flow continues with the line check instead
                        // of ending.
                        AddStep<CheckDaliLineStepViewModel>();
                    }
                }
                else if (completedStep is NoDALIDetected.ResultStepViewModel)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                ResultStepViewModel.DescriptionMessage = ex.Message;
                ShowResult();
            }
        }
    }
}
