/*
 * Network parameter 0x11 describing a node change. Bytes 0 and 1 are indexes, and byte 2 is read
 * as an EventType. A GIndex of 255 marks the node as a controller, and any other value marks it as
 * a peripheral.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class NetworkNodesChanged : PcsParameter<byte[]>
    {
        public const int PackageSize = 3; //maximum size, could be even smaller than this.

        public NetworkNodesChanged(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0)
            : base(new ParameterMetaData(TopicIds.Network, 
                                        0x11,
                                        PropertyType.Medium, 
                                        typeof(NetworkNodesChanged).Name, 
                                        StopCondition.None), 
                        parameterHandler:parameterHandler,
                        initialData: new byte[PackageSize])
        {
            ZIndex = zIndex;
            GIndex = gIndex;
        }

        public byte ZIndex
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        public byte GIndex
        {
            get { return Data[1]; }
            set { Data[1] = value; }
        }

        public NodeType NodeType
        {
            // For example, GIndex 255 gives Controller, while 0 or 254 give Peripheral. Only byte
            // 1 is compared.
            get { return GIndex == 255 ? NodeType.Controller : NodeType.Peripheral; }
        }

        public EventType EventType
        {
            // Raw byte cast, so values the enum does not name pass through unchanged.
            get { return (EventType) Data[2]; }
        }
    }
}
