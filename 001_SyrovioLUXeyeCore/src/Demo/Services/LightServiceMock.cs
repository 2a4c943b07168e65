using System.Collections.Generic;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Services
{
    /// <summary>
    /// Simulated light service of a DALI or a switch device, with the light state and light level
    /// characteristics of its lamp.
    /// </summary>
    public class LightServiceMock : ServiceMock
    {
        public LightServiceMock(EsmxType controllerType, IDictionary<int, byte[]> propertyStorage,
            PropertyNotificationCharacteristicMock propertyNotification) :
            base(UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType), controllerType + "LightService", true)
        {
            var lightLevel = new LightLevelCharacteristicMock(controllerType, propertyStorage, propertyNotification);
            Characteristics = new CharacteristicMock[] { new LightStateCharacteristicMock(lightLevel), lightLevel };
        }
    }
}
