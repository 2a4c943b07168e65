/*
 * Byte offsets into the 12-byte file info package; FileSize takes bytes 0 to 3 and FileCRC16 bytes
 * 4 to 5.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
    public enum FileInfoPackageIndexes
    {
        FileSize = 0,
        FileCRC16 = 4,
        FirmwareVersionMajor = 6,
        FirmwareVersionMinor = 7,
        FirmwareVersionBuild = 8,
        Flags = 10,
        WrittenPages = 11
    }
}
