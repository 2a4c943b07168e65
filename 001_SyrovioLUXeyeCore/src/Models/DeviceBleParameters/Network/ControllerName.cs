/*
 * Network parameter 0x05 that holds a controller's name in a 16-byte buffer, with byte 0 as an
 * index and the name text after it.
 */
using System.Linq;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class ControllerName : PcsParameter<byte[]>
    {
        public const int PackageSize = 16; //maximum size, could be even smaller than this.

        public ControllerName(IPcsParameterHandler parameterHandler,byte zIndex = 0) : base(new ParameterMetaData(TopicIds.Network, 0x05,
                                                          PropertyType.Medium, typeof(ControllerDescription).Name, StopCondition.None), parameterHandler:parameterHandler,
                                                                          initialData: new byte[PackageSize])
        {
            ZIndex = zIndex;
        }

        public byte ZIndex
        {
            get { return Data[0];  }
            set { Data[0] = value; }
        }

        public string Name
        {
            get { return Data.Skip(1).Take(Data.Length -1).ToArray().BytesToString(); }
            // Rebuilds Data as the current ZIndex plus the encoded name, so the buffer length then
            // follows the text rather than PackageSize.
            set { Data = new byte[]{ ZIndex }.Concat(value.StringToBytes()).ToArray(); }
        }
    }
}
