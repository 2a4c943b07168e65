/*
 * Single-bit masks for an eight-bit flags byte, one for each bit from bit 0 up to bit 7; only bit
 * 0 has a named purpose, and bits 1 to 7 are marked reserved.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
    public enum IgnoreMasks
    {
        IGNORE_SAME_FIRMWARE_VERSION    = 0b00000001,
        RESERVED1                       = 0b00000010,
        RESERVED2                       = 0b00000100,
        RESERVED3                       = 0b00001000,
        RESERVED4                       = 0b00010000,
        RESERVED5                       = 0b00100000,
        RESERVED6                       = 0b01000000,
        RESERVED7                       = 0b10000000
    }
}
