using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// Tells a subscribed app about properties that the device changes on its own.
    /// </summary>
    public class PropertyNotificationCharacteristicMock : ConfigurationCharacteristicMock
    {
        public PropertyNotificationCharacteristicMock(IDictionary<int, byte[]> propertyStorage) :
            base(UuidRegistry.Gatt.Characteristic.PropertyNotification, "PropertyNotificationCharacteristic", propertyStorage, false, false, true)
        {
        }

        protected override int HeaderSize { get { return 8; } }
        protected override int DataSize { get { return 4; } }    //[4 byte]

        /// <summary>
        /// Sends the property's stored value: the topic and property id in the header, then the
        /// value after it, filled up with zeros to at least DataSize bytes.
        /// </summary>
        public void Notify(byte topicId, byte propertyId)
        {
            var hashId = GetHashFromIds(topicId, propertyId);
            var storedData = GetDataForHashId(hashId);
            var payload = new byte[Math.Max(DataSize, storedData.Length)];
            storedData.CopyTo(payload, 0);

            Value = CreateReplyHeader(new[] { topicId, propertyId }, hashId).Concat(payload).ToArray();
            NotifyValueUpdated();
        }
    }
}
