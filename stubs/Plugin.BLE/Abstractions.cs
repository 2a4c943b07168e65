// Stand-in for Plugin.BLE (Plugin.BLE.Abstractions): the device state enum.
namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
