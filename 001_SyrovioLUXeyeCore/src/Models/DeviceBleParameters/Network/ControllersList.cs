/*
 * Network parameter 0x07 read as a 17-byte block. Byte 0 is the block index, and each later byte
 * describes one controller. The byte at a given index is decoded both as a controller type and,
 * through the ControllerSynch helpers, as PIR and PB synch flags.
 */
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class ControllersList : PcsParameter<byte[]>
    {
        public const int PackageSize = 17; //maximum size, could be even smaller than this.

        public ControllersList(IPcsParameterHandler parameterHandler, byte blockIndex = 0) : base(
            new ParameterMetaData(TopicIds.Network, 
                                    0x07,
                                    PropertyType.Medium, 
                                    typeof(ControllersList).Name, 
                                    StopCondition.None), 
                        parameterHandler:parameterHandler,
                        initialData: new byte[PackageSize])
        {
            BlockIndex = blockIndex;
        }

        public byte BlockIndex
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        public SynchType GetPbSynchType(int index)
        {
            return ControllerSynch.GetPbSynchTypeFromByte(GetSynchTypeByte(index));
        }

        public SynchType GetPirSynchType(int index)
        {
            return ControllerSynch.GetPirSynchTypeFromByte(GetSynchTypeByte(index));
        }

        /// <summary>
        /// Only indexes 1 to 7 are read. Any other index yields 0, which the helpers decode as
        /// NoSynch.
        /// </summary>
        private byte GetSynchTypeByte(int index)
        {
            if (index > 0 && index < 8)
            {
                return Data[index];
            }
            return 0;
        }

        /// <summary>
        /// There is no range check here. Index 0 reads the block index byte, and indexes past 16
        /// throw IndexOutOfRangeException. A value of 1 gives Dali, 2 gives Switch and anything
        /// else gives Unknown.
        /// </summary>
        public EsmxType GetControllerType(int index)
        {
            if (Data[index] == 1)
            {
                return EsmxType.Dali;
            } else if (Data[index] == 2)
            {
                return EsmxType.Switch;
            }
            return EsmxType.Unknown;
        }
    }
}
