/*
 * Network parameter 0x12 for removing a node. The request sets ZIndex in byte 0 and GIndex in byte
 * 1, and a result is read from byte 0. A GIndex of 255 identifies a controller, and any other
 * value a peripheral.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class RemoveNode : PcsParameter<byte[]>
    {
        public const int PackageSize = 3; //maximum size, could be even smaller than this.

        public RemoveNode(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) 
            : base(new ParameterMetaData(TopicIds.Network, 
                                        0x12,
                                        PropertyType.Medium, 
                                        typeof(RemoveNode).Name, 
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
            get { return GIndex == 255 ? NodeType.Controller : NodeType.Peripheral; }
        }

        public RemoveNodeResult Result
        {
            // Shares byte 0 with ZIndex, so until the buffer changes this returns the requested
            // index cast to RemoveNodeResult.
            get { return (RemoveNodeResult) Data[0]; }
        }
    }
}
