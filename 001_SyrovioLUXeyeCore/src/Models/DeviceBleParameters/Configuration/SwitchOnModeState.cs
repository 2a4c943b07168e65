/*
 * Values for the one-byte SwitchOnMode property: LastState is 0 and Level is 1.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
    public enum SwitchOnModeState
    {
        LastState = 0x00,
        Level = 0x01
    }
}
