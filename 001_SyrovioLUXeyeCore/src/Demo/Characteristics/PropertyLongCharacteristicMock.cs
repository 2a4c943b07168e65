using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// Long properties travel in packages: the eight byte header carries the package size in byte
    /// 3 and the value offset in bytes 4 to 7, so a value of any length is read or written package
    /// by package.
    /// </summary>
    public class PropertyLongCharacteristicMock : ConfigurationCharacteristicMock
    {
        public PropertyLongCharacteristicMock(IDictionary<int, byte[]> propertyStorage) :
            base(UuidRegistry.Gatt.Characteristic.PropertyLong, "PropertyLongCharacteristic", propertyStorage, true, true, false)
        {
        }

        protected override int HeaderSize { get { return 8; } }
        protected override int DataSize { get { return ParameterMetaData.LongPropertyMaxPayloadSize; } }    //[12 byte]

        /// <summary>
        /// A read request gets the package at the requested address, filled up with zeros to the
        /// requested size and flagged when more packages follow. Written packages arrive in address
        /// order; each one replaces the value from its address on, so the value ends with the last
        /// package.
        /// </summary>
        public override void Write(byte[] data)
        {
            var hashId = GetHashFromIds(data[(int)PropertyHeaderIndexes.TopicId], data[(int)PropertyHeaderIndexes.PropertyId]);
            var packageSize = data[(int)PropertyHeaderIndexes.PackageSize];
            var address = (int)BitConverter.ToUInt32(data, (int)PropertyHeaderIndexes.Address);
            var storedData = GetDataForHashId(hashId);

            if (IsWriteRequest(data))
            {
                var package = data.Skip(HeaderSize).Take(packageSize).ToArray();
                var gap = new byte[Math.Max(0, address - storedData.Length)];
                SetDataForHashId(hashId, storedData.Take(address).Concat(gap).Concat(package).ToArray());
                Value = CreateReplyHeader(data, hashId).Concat(package).ToArray();
                return;
            }

            var header = CreateReplyHeader(data, hashId);
            // The flag is set while more packages follow; a clear flag marks the last package.
            if (address + packageSize < storedData.Length)
            {
                header[(int)PropertyHeaderIndexes.Flags] =
                    SetFlag(header[(int)PropertyHeaderIndexes.Flags], PropertyFlagsIndex.LastPacketIndicator);
            }

            var payload = new byte[packageSize];
            storedData.Skip(address).Take(packageSize).ToArray().CopyTo(payload, 0);
            Value = header.Concat(payload).ToArray();
        }
    }
}
