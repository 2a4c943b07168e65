using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Prism event with no payload, raised when the controller was put into a network.
    /// </summary>
    public class IsInNetworkStatusChangedEvent : PubSubEvent
    {
    }
}
