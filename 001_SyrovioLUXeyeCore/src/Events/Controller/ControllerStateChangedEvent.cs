using Syrovio.LUXeye.Core.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when a controller changes its state; subscribers read the state from the controller.
    /// </summary>
    public class ControllerStateChangedEvent : PubSubEvent<ILuxEyeController>
    {
    }
}
