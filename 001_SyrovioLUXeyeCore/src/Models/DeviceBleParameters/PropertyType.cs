/*
 * Byte-backed transfer kinds, numbered 0 to 2: Short, Medium and Long.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum PropertyType : byte
    {
        Short = 0x00,

        Medium = 0x01,

        Long = 0x02
    }
}
