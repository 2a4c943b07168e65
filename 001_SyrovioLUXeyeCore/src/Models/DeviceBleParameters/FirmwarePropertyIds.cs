/*
 * Property ids for the firmware updater; the comments beside them give each package's length, for
 * example 134 bytes for DataPackage.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum FirmwarePropertyIds : byte
    {
        FileInfoPackage = 0x00, // 12 Bytes
        DataPackage = 0x01,     // 134 Bytes
        StatusPackage = 0x02,   // 10 Bytes
        PerformUpdate = 0x03,   // 1 Byte
        OnBlockError = 0x04,    // 4 Bytes
        OnPageOk = 0x05,        // 4 Bytes
        OnBlockOk = 0x07,       // 4 Bytes
    }
}
