using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Prism event with no payload, raised when the configuration was loaded from the controller.
    /// </summary>
    public class ConfigurationLoadedEvent : PubSubEvent
    {
    }
}
