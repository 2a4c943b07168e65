/*
 * Prism pub-sub event carrying PackageTransmissionEventArgs for firmware transfer progress ticks.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.FirmwareUpdate
{
    public class ProgressTickEvent : PubSubEvent<PackageTransmissionEventArgs>
    {
    }
}
