/*
 * Builds a demo GATT service under the identify-device UUID whose single characteristic is an
 * identify-device characteristic mock.
 */
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Services
{
    public class IdentifyDeviceServiceMock : ServiceMock
    {
        public IdentifyDeviceServiceMock() : base(UuidRegistry.Gatt.Service.IdentifyDevice, "IdentifyDeviceService", true)
        {
            Characteristics = new[] {new IdentifyDeviceCharacteristicMock()};
        }
    }
}
