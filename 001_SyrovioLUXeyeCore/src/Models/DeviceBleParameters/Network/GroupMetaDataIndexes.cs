namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Byte offsets in the group data payload.
    /// </summary>
    public enum GroupMetaDataIndexes
    {
        /// <summary>
        /// Z Index
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// Number of input peripherals
        /// </summary>
        InputPeripherals = 1,
        /// <summary>
        /// Number of output peripherals
        /// </summary>
        OutputPeripherals = 2
    }
}
