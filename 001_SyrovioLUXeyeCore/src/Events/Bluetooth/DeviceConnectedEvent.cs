using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Raised by the Bluetooth service when a device has connected, carrying that device.
    /// </summary>
    public class DeviceConnectedEvent : PubSubEvent<IDevice>
    {
    }
}
