/*
 * A mock of the short property characteristic that keeps all base configuration behavior and
 * changes only the frame layout.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using System.Collections.Generic;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    public class PropertyShortCharacteristicMock : ConfigurationCharacteristicMock
    {
        public PropertyShortCharacteristicMock(IDictionary<int, byte[]> propertyStorage):
            base(UuidRegistry.Gatt.Characteristic.PropertyShort, "PropertyShortCharacteristic", propertyStorage, true, true, false)
        {
        }
        
        /// <summary>
        /// Frames have an 8-byte header followed by 4 data bytes.
        /// </summary>
        protected override int HeaderSize { get { return (6 + 2); } }
        protected override int DataSize { get { return 4; } }    //[4 byte]
    }
}
