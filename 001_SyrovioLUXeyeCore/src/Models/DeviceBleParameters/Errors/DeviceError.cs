/*
 * Byte flags where bit n stands for ErrorIndex n; DaliUartNoise together with DaliUartLampFailure
 * gives 2 | 8 = 0x0A.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors
{
    [System.Flags]
    public enum DeviceError : byte
    {
        None = 0,
        DaliUartShortcut = 1 << (int)ErrorIndex.DaliUartShortcut,
        DaliUartNoise = 1 << (int)ErrorIndex.DaliUartNoise,
        DaliUartNoDevice = 1 << (int)ErrorIndex.DaliUartNoDevice,
        DaliUartLampFailure = 1 << (int)ErrorIndex.DaliUartLampFailure,
    }
}
