/*
 * Network parameter 0x06 that holds a controller's free-text description in a 64-byte buffer, with
 * byte 0 as an index. Reading decodes every byte after the index. Writing replaces the whole
 * buffer with the index followed by the encoded text.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using System.Linq;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class ControllerDescription : PcsParameter<byte[]>
    {
        public const int PackageSize = 64; //maximum size, could be even smaller than this.

        public ControllerDescription(IPcsParameterHandler parameterHandler, byte zIndex = 0) : base(new ParameterMetaData(TopicIds.Network, 0x06,
                                                          PropertyType.Long, typeof(ControllerDescription).Name, StopCondition.None),
                                                          parameterHandler:parameterHandler,
                                                          initialData: new byte[PackageSize])
        {
            ZIndex = zIndex;
        }

        public byte ZIndex
        {
            get { return Data[0];  }
            set { Data[0] = value; }
        }

        public string Description
        {
            get { return Data.Skip(1).Take(Data.Length - 1).ToArray().BytesToString(); }
            // ZIndex is read from the old buffer before the new one is built, so the index
            // survives. The new array is 1 plus the encoded length, not PackageSize.
            set { Data = new byte[] { ZIndex}.Concat(value.StringToBytes()).ToArray(); }
        }
    }
}
