/*
 * Six Bluetooth device statuses; Connected is zero and therefore the default.
 */
namespace Syrovio.LUXeye.Core.Controls
{
    public enum BtDeviceStatus
    {
        Connected,
        Disconnected,
        Connecting,
        Disconnecting,
        Blinking,
        Busy
    }
}
