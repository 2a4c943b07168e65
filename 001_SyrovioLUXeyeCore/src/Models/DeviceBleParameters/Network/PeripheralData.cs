/*
 * Peripheral parameter with id 12 in a 17-byte buffer. It holds a 16-bit NodeId in bytes 0–1, a
 * 6-byte MacAddress in 2–7, a Version in byte 8 and a 6-byte Vendor field in 9–14.
 */
using System;
using System.Linq;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class PeripheralData : PeripheralGenericData
    {
        public const int PackageSize = 17; //maximum size, could be even smaller than this.
        public const int MacAddressSize = 6;
        public const int VendorSize = 6;

        public PeripheralData(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0)
            : base(parameterHandler, 12, PackageSize, zIndex, gIndex)
        {
        }

        public uint NodeId
        {
            // Reads the same two bytes that the inherited ZIndex and GIndex write, in platform
            // byte order. For example, ZIndex 1 and GIndex 0 read as 1 on a little-endian host.
            get { return BitConverter.ToUInt16(Data, 0); }
        }

        public byte[] MacAddress
        {
            get { return Data.Skip(2).Take(MacAddressSize).ToArray(); }
        }

        public byte Version
        {
            get { return Data[8]; }
        }

        public byte[] Vendor
        {
            get { return Data.Skip(9).Take(VendorSize).ToArray(); }
        }
    }
}
