using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the controller notifies its error flags, carrying the notified parameter.
    /// </summary>
    public class ControllerErrorOccurredEvent : PubSubEvent<PcsParameter>
    {
    }
}
