namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// The type byte holds PeripheralTypeBit flags and is followed by the name.
    /// </summary>
    public enum PeripheralInfoIndexes
    {
        /// <summary>
        /// Type Bits0: 0 wired,1 wireless, Bits1 Input,0 output, Bits2 sleepy, 0 always awake
        /// </summary>
        Type = 0,
        /// <summary>
        /// Node Name
        /// </summary>
        Name = 1
    }
}
