using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// A characteristic of the simulated configuration service. All characteristics of one device
    /// share its property storage, which holds each property's bytes under the hash of its topic
    /// and property id, so a value written through one characteristic is read back through any
    /// other.
    /// </summary>
    public abstract class ConfigurationCharacteristicMock : CharacteristicMock
    {
        private readonly IDictionary<int, byte[]> _propertyStorage;

        protected ConfigurationCharacteristicMock(Guid id, string name, IDictionary<int, byte[]> propertyStorage,
            bool canRead, bool canWrite, bool canUpdate)
            : base(id, name, canRead, canWrite, canUpdate)
        {
            _propertyStorage = propertyStorage;
        }

        /// <summary>
        /// Bytes ahead of the value in a package: topic id, property id, flags and, where the
        /// header is longer, package size and address.
        /// </summary>
        protected abstract int HeaderSize { get; }

        /// <summary>
        /// Value bytes that one package carries.
        /// </summary>
        protected abstract int DataSize { get; }

        /// <summary>
        /// Handles one property: byte 0 is the topic id, byte 1 the property id, and bit 0 of the
        /// flags byte 2 marks a write. A write stores the payload after the header. A read request
        /// sets Value to the reply that the app reads next: the request header flagged valid, or
        /// not implemented when nothing is stored under the ids, then the stored value filled up
        /// with zeros to DataSize.
        /// </summary>
        public override void Write(byte[] data)
        {
            var hashId = GetHashFromIds(data[(int)PropertyHeaderIndexes.TopicId], data[(int)PropertyHeaderIndexes.PropertyId]);

            if (IsWriteRequest(data))
            {
                SetDataForHashId(hashId, data.Skip(HeaderSize).Take(DataSize).ToArray());
            }

            var payload = new byte[DataSize];
            GetDataForHashId(hashId).Take(DataSize).ToArray().CopyTo(payload, 0);
            Value = CreateReplyHeader(data, hashId).Concat(payload).ToArray();
        }

        /// <summary>
        /// Storage key of a property, e.g. topic 0x04 and property 0x0A give 0x040A.
        /// </summary>
        protected internal static int GetHashFromIds(byte topicId, byte propertyId)
        {
            return (topicId << 8) | propertyId;
        }

        protected void SetDataForHashId(int hashId, byte[] data)
        {
            _propertyStorage[hashId] = data;
        }

        /// <summary>
        /// The stored bytes, or none for a property the device does not hold.
        /// </summary>
        protected byte[] GetDataForHashId(int hashId)
        {
            byte[] data;
            return _propertyStorage.TryGetValue(hashId, out data) ? data : new byte[0];
        }

        protected static bool IsWriteRequest(byte[] data)
        {
            return IsFlagSet(data[(int)PropertyHeaderIndexes.Flags], PropertyFlagsIndex.ReadOnly_Select_Write);
        }

        /// <summary>
        /// The request's header with the content flagged valid, or flagged not implemented when the
        /// device holds no such property.
        /// </summary>
        protected byte[] CreateReplyHeader(byte[] request, int hashId)
        {
            var header = new byte[HeaderSize];
            request.Take(HeaderSize).ToArray().CopyTo(header, 0);

            var flag = _propertyStorage.ContainsKey(hashId)
                ? PropertyFlagsIndex.ContentValidity
                : PropertyFlagsIndex.PropertyImplementated;
            header[(int)PropertyHeaderIndexes.Flags] = SetFlag(header[(int)PropertyHeaderIndexes.Flags], flag);
            return header;
        }

        protected static bool IsFlagSet(byte flags, PropertyFlagsIndex flag)
        {
            return (flags & (1 << (int)flag)) != 0;
        }

        protected static byte SetFlag(byte flags, PropertyFlagsIndex flag)
        {
            return (byte)(flags | (1 << (int)flag));
        }
    }
}
