/*
 * Byte-backed property ids: Name is 0 and Description is 1.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum ConfigurationInfoPropertyIds : byte
    {
        Name = 0,
        Description = 1
    }
}
