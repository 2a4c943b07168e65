using System;
using System.Linq;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// The values 0 to 3 are the enum's own numbering and are not the bit patterns used in
    /// ControllerSynch.
    /// </summary>
    /// <summary>
    /// Peripheral info reply using property id 10. Byte 0 is a flag byte, read both as a type and
    /// as individual bits, and the name follows it.
    /// </summary>
    public class PeripheralInfo : PeripheralGenericData
    {
        public const int PackageSize = 16; //maximum size, could be even smaller than this.
        public const int PeripheralNameSize = 12;

        public PeripheralInfo(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0)
            :base(parameterHandler,10,PackageSize,zIndex,gIndex)
        {
        }

        /// <summary>
        /// Casts the whole flag byte, so any combination of flag bits gives a different Type value.
        /// </summary>
        public PeripheralType Type
        {
            get { return (PeripheralType) Data[0]; }
        }

        private byte[] NameData
        {
            // In the reply, the name starts at byte 1, unlike PeripheralName where it starts at
            // byte 2.
            get { return Data.Skip(1).Take(PeripheralNameSize).ToArray(); }
        }
       
        public string Name
        {
            get { return NameData.BytesToString(); }
        }

        public bool IsWired
        {
            get { return Data[0].IsBitSet((byte)1); }
        }

        /// <summary>
        /// Defined as the opposite of IsWired, so every peripheral is exactly one of the two.
        /// </summary>
        public bool IsWireless
        {
            get { return !IsWired;}
        }

        public bool IsInput
        {
            get { return Data[0].IsBitSet((byte)2); }
        }

        public bool IsOutput
        {
            // Defined as the opposite of IsInput, so a peripheral is never both an input and an
            // output.
            get { return !IsInput; }
        }

        public bool IsSleepy
        {
            get { return Data[0].IsBitSet((byte)4); }
        }

        public PeripheralConnectionType PeripheralConnectionType
        {
            get { return IsWired ? PeripheralConnectionType.Wired : PeripheralConnectionType.Wireless; }
        }
    }
}
