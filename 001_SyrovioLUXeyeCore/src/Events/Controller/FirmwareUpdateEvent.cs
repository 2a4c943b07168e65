using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Controller
{
    /// <summary>
    /// Raised for each notification of the firmware updater topic, carrying the notified parameter.
    /// </summary>
    public class FirmwareUpdateEvent : PubSubEvent<PcsParameter>
    {
    }
}
