/*
 * Network parameter 0x0F with a 3-byte buffer. A request writes a period in byte 0 and a node type
 * in byte 1. RfChannel and Panid read the same bytes back, with the channel in byte 0 and a 16-bit
 * id in bytes 1 and 2.
 */
using System;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class JoiningState : PcsParameter<byte[]>
    {
        public const int PackageSize = 3; //maximum size, could be even smaller than this.

        public JoiningState(IPcsParameterHandler parameterHandler, byte period = 0,NodeType nodeType = NodeType.Controller)
            :base(new ParameterMetaData(TopicIds.Network, 0x0F,
                                        PropertyType.Medium, typeof(JoiningState).Name, StopCondition.None), parameterHandler:parameterHandler,
                                                                          initialData: new byte[PackageSize])
        {
            Period = period;
            NodeType = nodeType;
        }
        
        public byte Period
        {
            get { return Data[0];  }
            set { Data[0] = value; }
        }

        public NodeType NodeType
        {
            // Any byte casts to NodeType on read, even one with no named member.
            get { return (NodeType) Data[1]; }
            set { Data[1] = (byte) value;}
        }

        public byte RfChannel
        {
            // Reads the same byte as Period, so before the buffer changes it returns the period
            // passed to the constructor.
            get { return Data[0]; }
        }

        public int Panid
        {
            get { return BitConverter.ToUInt16(Data, 1); }
        }
    }
}
