using Syrovio.LUXeye.Core.Messages.Bluetooth;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Raised for each LUXeye device of a known type found while scanning.
    /// </summary>
    public class DeviceDiscoveredEvent : PubSubEvent<DeviceDiscoveredMessage>
    {
    }
}
