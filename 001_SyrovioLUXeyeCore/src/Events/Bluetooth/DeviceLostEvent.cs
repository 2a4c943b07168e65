using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Raised by the Bluetooth service when the connection to a device was lost, carrying that device.
    /// </summary>
    public class DeviceLostEvent : PubSubEvent<IDevice>
    {
    }
}
