/*
 * Builds the simulated configuration service and hands the same property storage dictionary to all
 * four of its property characteristics. The notification characteristic is also exposed on its
 * own, so a service such as LightServiceMock can send change notifications through it.
 */
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Services
{
    /// <summary>
    /// Simulated configuration service: the short, medium, long and notification property
    /// characteristics, all on the device's one property storage.
    /// </summary>
    public class ConfigurationServiceMock : ServiceMock
    {
        public ConfigurationServiceMock(IDictionary<int, byte[]> propertyStorage) : base(UuidRegistry.Gatt.Service.Configuration, "ConfigurationService", true)
        {
            // Created before the array so that the same instance is both listed among
            // Characteristics and returned by PropertyNotification.
            PropertyNotification = new PropertyNotificationCharacteristicMock(propertyStorage);
            Characteristics = new ConfigurationCharacteristicMock[]
            {
                new PropertyShortCharacteristicMock(propertyStorage),
                new PropertyMediumCharacteristicMock(propertyStorage),
                new PropertyLongCharacteristicMock(propertyStorage),
                PropertyNotification
            };
        }

        public PropertyNotificationCharacteristicMock PropertyNotification { get; }
    }
}
