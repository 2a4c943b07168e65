using System;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Demo.Devices
{
    /// <summary>
    /// Simulated LUXeye Sense DALI: a DALI device that switches and dims its light.
    /// </summary>
    public class EsmdDeviceMock : DeviceMock
    {
        public EsmdDeviceMock(DeviceInfoStates state, string name, Guid networkId, int sortingIndex)
            : base(EsmxType.Dali, state, name, networkId, sortingIndex)
        {
        }
    }
}
