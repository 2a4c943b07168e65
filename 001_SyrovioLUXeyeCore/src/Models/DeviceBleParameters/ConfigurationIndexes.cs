/*
 * Byte-backed indexes with values fixed at 0 and 1.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum ConfigurationIndexes : byte
    {
        ParameterMode = 0,
        ParameterLockMode = 1
    }
}
