/*
 * A mock of the medium property characteristic that reads and writes frames made of a 3-byte
 * header (topic id, property id, write flag) followed by 17 data bytes. Frames for topic 4 or 5
 * with property 0 are bulk pages that cover many properties at once, and every other frame goes to
 * the base configuration mock. Bulk writes split the data bytes into per-property values in the
 * shared storage, keyed by GetHashFromIds. Bulk reads gather those values back into a 17-byte
 * buffer behind the caller's header.
 */
using System;
using Syrovio.LUXeye.Core.Utils;
using System.Linq;
using System.Collections.Generic;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    public class PropertyMediumCharacteristicMock : ConfigurationCharacteristicMock
    {

        public PropertyMediumCharacteristicMock(IDictionary<int, byte[]> propertyStorage) :
            base(UuidRegistry.Gatt.Characteristic.PropertyMedium, "PropertyMediumCharacteristic", propertyStorage, true, true, false)
        {
        }

        protected override int HeaderSize { get { return 3; } }
        protected override int DataSize { get { return 17; } }    //[17 byte]


        public override void Write(byte[] data)
        {
            var topicId = data[0];
            var propertyId = data[1];

            // Each predicate is checked again in the branches below, so only these two exact
            // topic/property pairs reach the bulk code.
            if ((!IsBulkBytePage(topicId, propertyId)) && (!IsBulkExtendedPage(topicId, propertyId)))
            {
                base.Write(data);
                return;
            }

            // A read puts the rebuilt frame in Value. A write stores the bytes and sets Value to
            // the incoming frame unchanged.
            if (data[2] == 0) //The 2 is the 'write flag'. Read values require him to be zero.
            {
                if (IsBulkBytePage(topicId, propertyId)) Value = BulkReadByte(data);
                else if (IsBulkExtendedPage(topicId, propertyId)) Value = BulkReadExtended(data);
            }
            else
            {
                if (IsBulkBytePage(topicId, propertyId)) Value = BulkWriteByte(data);
                else if (IsBulkExtendedPage(topicId, propertyId)) Value = BulkWriteExtended(data);
            }
        }

        protected virtual bool IsBulkExtendedPage(byte topicId, byte propertyId)
        {
            return ((topicId == 0x05) && (propertyId == 0x00));
        }

        static bool IsBulkBytePage(byte topicId, byte propertyId)
        {
            return ((topicId == 0x4) && (propertyId == 0x00));
        }

        /// <summary>
        /// For property id 2, the byte at data[3 + 2] = data[5] is stored as a one-byte value. Data
        /// must reach past the header by more than the largest listed id, or the indexing throws.
        /// </summary>
        protected virtual byte[] BulkWriteByte(byte[] data)
        {
            var relevantPropertyIds = GetConfigurationParameterPropertyIds();

            foreach (var propertyId in relevantPropertyIds)
            {
                var hashId = GetHashFromIds(4, propertyId);
                var dataForProperty = data.Skip(HeaderSize).ToArray()[propertyId];
                SetDataForHashId(hashId, new[] { dataForProperty });
            }

            return data;
        }

        /// <summary>
        /// Ids missing from the enum stay zero in the buffer. First takes only the leading stored
        /// byte, and an empty stored value would make it throw.
        /// </summary>
        protected virtual byte[] BulkReadByte(byte[] data)
        {
            var resultBuffer = new byte[DataSize];
            var relevantPropertyIds = GetConfigurationParameterPropertyIds();

            foreach (var propertyId in relevantPropertyIds)
            {
                var hashId = GetHashFromIds(4, propertyId);
                var valueFromStorage = GetDataForHashId(hashId).First();
                resultBuffer[propertyId] = valueFromStorage;
            }

            return data.Take(HeaderSize).Concat(resultBuffer).ToArray();
        }

        /// <summary>
        /// Cast&lt;byte&gt; needs the enum's underlying type to be byte. Filtering below DataSize
        /// keeps every id a valid index into the 17-byte buffer.
        /// </summary>
        private IEnumerable<byte> GetConfigurationParameterPropertyIds()
        {
            return Enum
                .GetValues(typeof(Core.Models.DeviceBleParameters.ConfigurationParameterPropertyIds))
                .Cast<byte>()
                .Where(id => id < DataSize)
                .OrderBy(id => id);
        }

        /// <summary>
        /// The i-th id is paired with the i-th start offset, so both enums must list their values
        /// in matching order. Enum.GetValues sorts each one by value.
        /// </summary>
        protected virtual byte[] BulkWriteExtended(byte[] data)
        {
            var relevantPropertyIds = Enum
                .GetValues(typeof(Core.Models.DeviceBleParameters.ConfigurationParameterPropertyIdExtendedPropertyIds))
                .Cast<byte>()
                .ToArray();
            var extendedPropertyIndexs = Enum
                .GetValues(typeof(Core.Models.DeviceBleParameters.Configuration.ConfigurationParameterPropertyIdExtendedPropertyIndexs))
                .Cast<byte>()
                .ToArray();

            for(int i = 0; i< extendedPropertyIndexs.Length; i++)
            {
                var hashId = GetHashFromIds(5, relevantPropertyIds[i]);
                // A field's length is the distance to the next offset, and the last field gets 1
                // byte. For offsets 0, 2, 3 the lengths are 2, 1, 1, so the first field takes
                // data[3] and data[4].
                var length = (i < extendedPropertyIndexs.Length - 1)
                    ? extendedPropertyIndexs[i + 1] - extendedPropertyIndexs[i]
                    : 1;

                SetDataForHashId(hashId, data.Skip(HeaderSize + extendedPropertyIndexs[i]).Take(length).ToArray());
            }

            return data;
        }

        protected virtual byte[] BulkReadExtended(byte[] data)
        {
            var resultBuffer = new byte[DataSize];
            var relevantPropertyIds = Enum
                .GetValues(typeof(Core.Models.DeviceBleParameters.ConfigurationParameterPropertyIdExtendedPropertyIds))
                .Cast<byte>()
                .ToArray();
            var extendedPropertyIndexs = Enum
                .GetValues(typeof(Core.Models.DeviceBleParameters.Configuration.ConfigurationParameterPropertyIdExtendedPropertyIndexs))
                .Cast<byte>()
                .ToArray();

            for(int i = 0; i<extendedPropertyIndexs.Length; i++)
            {
                var hashId = GetHashFromIds(5, relevantPropertyIds[i]);
                var length = (i < extendedPropertyIndexs.Length - 1)
                    ? extendedPropertyIndexs[i + 1] - extendedPropertyIndexs[i]
                    : 1;

                var valueFromStorage = GetDataForHashId(hashId).Take(length).ToArray();
                // CopyTo throws if an offset plus its stored length runs past the 17-byte buffer.
                valueFromStorage.CopyTo(resultBuffer, extendedPropertyIndexs[i]);
            }

            return data.Take(HeaderSize).Concat(resultBuffer).ToArray();
        }
    }
}
