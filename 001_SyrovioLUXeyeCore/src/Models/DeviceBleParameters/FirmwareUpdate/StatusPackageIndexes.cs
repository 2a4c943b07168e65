/*
 * Byte offsets in the 10-byte status package: two four-byte fields, then two one-byte fields.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
    public enum StatusPackageIndexes
    {
        RemainingBytes = 0,
        NextExpectedAddress = 4,
        IsSentFileCrcValid = 8,
        IsInvalidAddress = 9,
    }
}
