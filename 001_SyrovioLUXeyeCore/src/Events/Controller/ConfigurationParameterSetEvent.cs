using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised after a parameter was written to the controller, carrying that parameter.
    /// </summary>
    public class ConfigurationParameterSetEvent : PubSubEvent<PcsParameter>
    {
    }
}
