/*
 * Unlock is 0, so a default ParameterLockMode means unlocked.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum ParameterLockMode
    {
        Unlock = 0,
        LockToOnlyApp = 1
    }
}
