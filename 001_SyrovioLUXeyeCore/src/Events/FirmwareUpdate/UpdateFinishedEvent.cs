/*
 * Prism pub-sub event carrying PackageTransmissionEventArgs when a firmware update finishes.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.FirmwareUpdate
{
    public class UpdateFinishedEvent : PubSubEvent<PackageTransmissionEventArgs>
    {
    }
}
