/*
 * Wiring check step phases: CheckLight is 0 and CheckCable is 1.
 */
namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum CheckWiringStepPhases
    {
        CheckLight, CheckCable
    }
}
