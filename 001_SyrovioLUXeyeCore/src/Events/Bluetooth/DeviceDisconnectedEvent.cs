using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Raised by the Bluetooth service when the connected device was disconnected, carrying that
    /// device.
    /// </summary>
    public class DeviceDisconnectedEvent : PubSubEvent<IDevice>
    {
    }
}
