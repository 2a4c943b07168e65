/*
 * Network parameter 0x0E with a 17-byte buffer. This class writes only byte 0, as an
 * open-for-connection flag. The read-only properties view the same buffer as a channel in byte 0,
 * a 16-bit Panid in bytes 1 and 2, and a 16-byte name in bytes 1 to 16.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using System;
using System.Linq;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class CreateNetwork : PcsParameter<byte[]>
    {
        public const int PackageSize = 17; //maximum size, could be even smaller than this.
        public const int NetworkNameSize = 16;

        public CreateNetwork(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.Network, 0x0E,
                                                                               PropertyType.Medium, typeof(CreateNetwork).Name, StopCondition.None),
                                                                                parameterHandler: parameterHandler,
                                                                                initialData: new byte[PackageSize])
        {
        }

        public bool IsOpenForConnection
        {
            // Any nonzero byte reads as true, and the setter writes exactly 1 or 0.
            get { return Data[0] != 0; }
            set { Data[0] = (byte) (value ? 1 : 0); }
        }

        public byte RfChannel
        {
            get { return Data[0]; }
        }

        public int Panid
        {
            // BitConverter reads in the platform byte order. The ushort is widened, so the result
            // stays within 0 to 65535, and Data needs at least 3 bytes.
            get { return BitConverter.ToUInt16(Data, 1); }
        }

        public string Name
        {
            get { return NameData.BytesToString(); }
        }

        private byte[] NameData
        {
            get { return Data.Skip(1).Take(NetworkNameSize).ToArray(); }
        }
    }
}
