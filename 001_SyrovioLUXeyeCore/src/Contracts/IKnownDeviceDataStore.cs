/*
 * DeviceInfo store that adds lookup by serial number, filtered loading, and loading of devices
 * that belong to no project.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IKnownDeviceDataStore : IDataStore<DeviceInfo>
    {
        Task<DeviceInfo> LoadDeviceBySerialNumberAsync(string serialNumber);
        Task<List<DeviceInfo>> LoadFilteredDevicesAsync(Filter filter);

        Task<List<DeviceInfo>> LoadDevicesWithNoProjectAsync();
    }
}
