using Syrovio.LUXeye.Core.Messages.Bluetooth;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Raised when a scan for devices has ended.
    /// </summary>
    public class ScanningForDevicesEndedEvent : PubSubEvent<ScanningForDevicesEndedMessage>
    {
    }
}
