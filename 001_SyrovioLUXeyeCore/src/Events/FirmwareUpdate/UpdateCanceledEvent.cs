/*
 * Prism pub-sub event with no payload, signalling that a firmware update was canceled.
 */
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.FirmwareUpdate
{
    public class UpdateCanceledEvent : PubSubEvent
    {
    }
}
