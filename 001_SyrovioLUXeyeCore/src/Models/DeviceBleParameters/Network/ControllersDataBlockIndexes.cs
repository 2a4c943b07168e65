namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Byte offsets in the controllers data block; SynchOptions holds SynchFlags bits.
    /// </summary>
    public enum ControllersDataBlockIndexes
    {
        /// <summary>
        /// Block Index
        /// </summary>
        BlockIndex = 0,
        /// <summary>
        /// Zigbee device type 
        /// </summary>
        Type = 1,
        /// <summary>
        /// Synchronization options
        /// </summary>
        SynchOptions = 2
    }
}
