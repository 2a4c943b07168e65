using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Bluetooth
{
    /// <summary>
    /// Prism event with no payload, raised when a scan for devices starts.
    /// </summary>
    public class ScanningForDevicesStartedEvent : PubSubEvent
    {
    }
}
