using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the password prompt for a device was cancelled, carrying that device.
    /// </summary>
    public class DeviceAuthenticationCancelledEvent : PubSubEvent<IDevice>
    {
    }
}
