/*
 * Bit positions 0 to 3 that DeviceError shifts to build its flags.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors
{
    public enum ErrorIndex
    {
        DaliUartShortcut = 0,
        DaliUartNoise = 1,
        DaliUartNoDevice = 2,
        DaliUartLampFailure = 3
    }
}
