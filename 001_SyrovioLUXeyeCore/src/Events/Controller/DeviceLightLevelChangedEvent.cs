using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the controller reports a new light level.
    /// </summary>
    public class DeviceLightLevelChangedEvent : PubSubEvent<DeviceLightLevelChangedMessage>
    {
    }
}
