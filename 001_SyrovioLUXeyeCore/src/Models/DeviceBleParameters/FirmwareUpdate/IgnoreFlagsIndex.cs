/*
 * Bit positions; 1 << IgnoreSameFirmare gives 0b00000001, the same value as
 * IGNORE_SAME_FIRMWARE_VERSION.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
    public enum IgnoreFlagsIndex
    {
        IgnoreSameFirmare = 0,
        UseNotificationsFlowControl = 1
    }
}
