/*
 * Dimming step phases: AskingLightControl is 0 and AskingToMuteError is 1.
 */
namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum TryDimmingStepPhases
    {
        AskingLightControl, AskingToMuteError
    }
}
