using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the controller notifies its light regulation status, carrying the notified
    /// parameter.
    /// </summary>
    public class LightRegulationStatusChangedEvent : PubSubEvent<PcsParameter>
    {
    }
}
