using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised when the presentation mode of the controller was switched on or off.
    /// </summary>
    public class PresentationModeChangedEvent : PubSubEvent<PresentationModeChangedMessage>
    {
    }
}
