/*
 * ZeroDetected is 0, so default(StopCondition) is ZeroDetected and not None.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum StopCondition 
    {
        ZeroDetected,
        None
    }
}
