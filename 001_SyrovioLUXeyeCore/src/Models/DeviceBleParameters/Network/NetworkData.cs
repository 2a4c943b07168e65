/*
 * Read-only view of network parameter 0x00, a 16-byte buffer. Byte 0 is the open flag, byte 1 the
 * channel, bytes 2–3 Panid, bytes 4–11 Epid, byte 12 the controller count and bytes 14–15
 * DataVersion. Byte 13 is not read.
 */
using System;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class NetworkData : PcsParameter<byte[]>
    {
        public const int PackageSize = 16; //maximum size, could be even smaller than this.

        public NetworkData(IPcsParameterHandler parameterHandler):base(new ParameterMetaData(TopicIds.Network,0x00,
            PropertyType.Medium,    typeof(NetworkData).Name,StopCondition.None),parameterHandler:parameterHandler,
                                                                          initialData: new byte[PackageSize])
        {

        }
        
        public bool IsOpenForConnection
        {
            get { return Data[0] != 0; }
        }

        public byte RfChannel
        {
            get { return Data[1]; }
        }

        public int Panid
        {
            get { return BitConverter.ToUInt16(Data,2); }
        }

        public ulong Epid
        {
            // Multi-byte fields use BitConverter's platform byte order. The constructor writes
            // nothing, so every field reads 0 until the buffer changes.
            get { return BitConverter.ToUInt64(Data, 4); }
        }

        public byte NumberOfControllers
        {
            get { return Data[12]; }
        }

        public int DataVersion
        {
            get { return BitConverter.ToUInt16(Data,14); }
        }
    }
}
