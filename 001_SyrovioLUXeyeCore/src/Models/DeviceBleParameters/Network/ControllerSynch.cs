/*
 * Network parameter 0x08 whose buffer holds an index in byte 0 and two synchronisation settings
 * packed into byte 1. The PIR setting uses the bit arguments 1 and 2, and the PB setting uses 4
 * and 8, so each setting is written through its own flags. The static helpers do the packing and
 * unpacking, and ControllersList also uses them to decode its per-controller bytes.
 */
using System;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class ControllerSynch : PcsParameter<byte[]>
    {
        public const int PackageSize = 17; //maximum size, could be even smaller than this.

        public ControllerSynch(IPcsParameterHandler parameterHandler, byte zIndex = 0) : base(
            new ParameterMetaData(TopicIds.Network, 
                                    0x08,
                                    PropertyType.Medium, 
                                    typeof(ControllersList).Name, 
                                    StopCondition.None), 
                       parameterHandler:parameterHandler,
                       initialData: new byte[PackageSize])
        {
            ZIndex = zIndex;
        }

        public byte ZIndex
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }
        
        /// <summary>
        /// Decodes Data[1]. The setter starts from the current Data[1], so PB flags set earlier are
        /// passed through into the new byte.
        /// </summary>
        public SynchType PirSynchType
        {
            get
            { 
                return GetPirSynchTypeFromByte(Data[1]);
            }

            set
            {
                Data[1] = SetPirSynchTypeToByte(Data[1], value);
            }
        }

        public SynchType PbSynchType
        {
            get
            {
                return GetPbSynchTypeFromByte(Data[1]);
            }

            set
            {
                Data[1] = SetPbSynchTypeToByte(Data[1], value);
            }
        }

        /// <summary>
        /// Maps each SynchType to the flags passed as 8 and 4. NoSynch clears both, FullySynched
        /// sets both, OnlySend sets only 4 and OnlyListen sets only 8. Any other value, such as a
        /// cast integer with no named member, throws ArgumentOutOfRangeException before anything is
        /// returned.
        /// </summary>
        public static byte SetPbSynchTypeToByte(byte data, SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    data = data.ResetBit((byte)8);
                    data = data.ResetBit((byte)4);
                    break;
                case SynchType.FullySynched:
                    data = data.SetBit((byte)8);
                    data = data.SetBit((byte)4);
                    break;
                case SynchType.OnlySend:
                    data = data.ResetBit((byte)8);
                    data = data.SetBit((byte)4);
                    break;
                case SynchType.OnlyListen:
                    data = data.SetBit((byte)8);
                    data = data.ResetBit((byte)4);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }

            return data;
        }

        /// <summary>
        /// Uses the same scheme on the flags passed as 2 and 1. OnlySend sets only 1 and OnlyListen
        /// sets only 2.
        /// </summary>
        public static byte SetPirSynchTypeToByte(byte data, SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    data = data.ResetBit((byte)2);
                    data = data.ResetBit((byte)1);
                    break;
                case SynchType.FullySynched:
                    data = data.SetBit((byte)2);
                    data = data.SetBit((byte)1);
                    break;
                case SynchType.OnlySend:
                    data = data.ResetBit((byte)2);
                    data = data.SetBit((byte)1);
                    break;
                case SynchType.OnlyListen:
                    data = data.SetBit((byte)2);
                    data = data.ResetBit((byte)1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }

            return data;
        }

        /// <summary>
        /// Inverse of SetPbSynchTypeToByte: flag 4 is checked first, then flag 8. For example,
        /// after SetPbSynchTypeToByte(0, OnlyListen), flag 4 is clear and flag 8 is set, so this
        /// returns OnlyListen. A zero byte gives NoSynch.
        /// </summary>
        public static SynchType GetPbSynchTypeFromByte(byte data)
        {
            if (data.IsBitSet((byte)4))
            {
                return data.IsBitSet((byte)8) ? SynchType.FullySynched : SynchType.OnlySend;
            }
            return data.IsBitSet((byte)8) ? SynchType.OnlyListen : SynchType.NoSynch;
        }

        /// <summary>
        /// Inverse of SetPirSynchTypeToByte, reading flag 1 and then flag 2. Each of the four flag
        /// combinations maps to a SynchType, so this never throws.
        /// </summary>
        public static SynchType GetPirSynchTypeFromByte(byte data)
        {
            if (data.IsBitSet((byte)1))
            {
                return data.IsBitSet((byte)2) ? SynchType.FullySynched : SynchType.OnlySend;
            }
            return data.IsBitSet((byte)2) ? SynchType.OnlyListen : SynchType.NoSynch;
        }
    }
}
