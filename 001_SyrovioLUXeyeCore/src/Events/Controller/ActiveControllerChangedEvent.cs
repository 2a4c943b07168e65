using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when another controller becomes the active one, carrying the old and the new controller.
    /// </summary>
    public class ActiveControllerChangedEvent : PubSubEvent<ActiveDeviceChangedMessage>
    {
    }
}
