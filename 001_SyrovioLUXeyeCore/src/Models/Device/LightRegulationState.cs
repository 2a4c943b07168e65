/*
 * Values are explicit, so reordering members keeps their numbers; -1 marks an unknown state
 * outside the 0 to 7 range.
 */
namespace Syrovio.LUXeye.Core.Models.Device
{
    public enum LightRegulationState
    {
        UnknownState = -1,
        DisabledByUser = 0,
        LightOnAndRunning = 1,
        LightOnAndSuspended = 2,
        LightOffAndRunning = 3,
        LightOffAndSuspended = 4,
        CalibrationRunning = 5,
        Error = 6,
        PirTestMode = 7
    }
}
