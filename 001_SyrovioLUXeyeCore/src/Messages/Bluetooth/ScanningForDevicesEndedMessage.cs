/*
 * Immutable message marking the end of a device scan, with a flag that tells whether a timeout
 * ended it.
 */
namespace Syrovio.LUXeye.Core.Messages.Bluetooth
{
    public class ScanningForDevicesEndedMessage
    {
        public ScanningForDevicesEndedMessage(bool isTriggeredByTimeout)
        {
            IsTriggeredByTimeout = isTriggeredByTimeout;
        }

        public bool IsTriggeredByTimeout { get; }
    }
}
