using System;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;
using Xunit;

namespace LUXeye.Tests
{
    public class BleRegistryTests
    {
        // The light job (switch, dim) talks to the light service of the controller's type.
        [Fact]
        public void LightServiceFollowsTheControllerType()
        {
            Assert.Equal(UuidRegistry.Gatt.Service.DaliLight, UuidRegistry.Gatt.Service.GetLightServiceUuid(EsmxType.Dali));
            Assert.Equal(UuidRegistry.Gatt.Service.SwitchLight, UuidRegistry.Gatt.Service.GetLightServiceUuid(EsmxType.Switch));
            Assert.Throws<InvalidOperationException>(() => UuidRegistry.Gatt.Service.GetLightServiceUuid(EsmxType.Unknown));
        }
    }
}
