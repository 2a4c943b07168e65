using System;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Demo.Devices
{
    /// <summary>
    /// Simulated LUXeye Sense 10A: a switch device whose relay switches the light on and off.
    /// </summary>
    public class EsmsDeviceMock : DeviceMock
    {
        public EsmsDeviceMock(DeviceInfoStates state, string name, Guid networkId, int sortingIndex)
            : base(EsmxType.Switch, state, name, networkId, sortingIndex)
        {
        }
    }
}
