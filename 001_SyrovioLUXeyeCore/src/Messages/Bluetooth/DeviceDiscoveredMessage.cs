/*
 * Immutable message pairing a Plugin.BLE device found while scanning with its EsmxType. Both
 * values are fixed at construction.
 */
using Syrovio.LUXeye.Core.Models.Device;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Messages.Bluetooth
{
    public class DeviceDiscoveredMessage
    {
        public DeviceDiscoveredMessage(IDevice device, EsmxType deviceType)
        {
            Device = device;
            DeviceType = deviceType;
        }

        public IDevice Device { get; }

        public EsmxType DeviceType { get; }
    }
}
