using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the controller notifies a changed configuration parameter, carrying that parameter.
    /// </summary>
    public class ConfigurationParameterChangedEvent : PubSubEvent<PcsParameter>
    {
    }
}
