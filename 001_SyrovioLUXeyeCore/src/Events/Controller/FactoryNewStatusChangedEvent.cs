using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Prism event with no payload, raised when the factory new state of the controller was changed.
    /// </summary>
    public class FactoryNewStatusChangedEvent : PubSubEvent
    {
    }
}
