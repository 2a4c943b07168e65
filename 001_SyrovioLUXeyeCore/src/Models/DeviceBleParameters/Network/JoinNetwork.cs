/*
 * Network parameter 0x10. The request carries a channel byte and a 16-bit Panid in a 3-byte
 * buffer, and byte 0 is also read as a JoiningNetworkNodeResult.
 */
using System;
using System.Linq;
using System.Text;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class JoinNetwork : PcsParameter<byte[]>
    {
        public const int PackageSize = 3; //maximum size, could be even smaller than this.

        public JoinNetwork(IPcsParameterHandler parameterHandler, byte rfChannel = 0, int panid = 0)
            :base(new ParameterMetaData(TopicIds.Network, 
                                        0x10,
                                        PropertyType.Medium, 
                                        typeof(JoinNetwork).Name, 
                                        StopCondition.None), 
                        parameterHandler:parameterHandler,
                        initialData: new byte[PackageSize])
        {
            RfChannel = rfChannel;
            Panid = panid;
        }

        public byte RfChannel
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        public int Panid
        {
            get { return BitConverter.ToUInt16(Data, 1); }
            // GetBytes on an int yields 4 bytes. On big-endian hosts they are reversed so index 0
            // holds the low byte, and only the low two bytes are kept. For example, 70000
            // (0x11170) stores 0x70 and 0x11, which reads back as 4464.
            set
            {
                var panidBytes = BitConverter.GetBytes(value);
                if (!BitConverter.IsLittleEndian)
                {
                    panidBytes = panidBytes.Reverse().ToArray();
                }
                Data[1] = panidBytes[0];
                Data[2] = panidBytes[1];
            }
        }

        public JoiningNetworkNodeResult Result
        {
            // Shares byte 0 with RfChannel. Any byte value casts to the enum, including values it
            // does not name.
            get { return (JoiningNetworkNodeResult) Data[0]; }
        }
    }
}
