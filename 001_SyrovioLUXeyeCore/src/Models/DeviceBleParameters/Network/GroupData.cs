/*
 * Network parameter 0x09 using a 3-byte buffer. Byte 0 is an index the caller sets, and bytes 1
 * and 2 are only read by this class, never written.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class GroupData : PcsParameter<byte[]>
    {
        public const int PackageSize = 3; //maximum size, could be even smaller than this.

        public GroupData(IPcsParameterHandler parameterHandler, byte zIndex = 0) : base(new ParameterMetaData(TopicIds.Network, 0x09,
                                                          PropertyType.Medium, typeof(GroupData).Name, StopCondition.None), parameterHandler:parameterHandler,
                                                                          initialData: new byte[PackageSize])
        {
            ZIndex = zIndex;
        }

        public byte ZIndex
        {
            get { return Data[0];  }
            set { Data[0] = value; }
        }

        /// <summary>
        /// Returned as a raw byte. Both this and OutputPeripherals read 0 until the buffer contents
        /// change, because the buffer starts zeroed.
        /// </summary>
        public byte InputPeripherals
        {
            get { return Data[1]; }
        }

        public byte OutputPeripherals
        {
            get { return Data[2]; }
        }
        
    }
}
