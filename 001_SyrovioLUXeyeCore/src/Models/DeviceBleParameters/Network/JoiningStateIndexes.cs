namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Period and Type make up the request, RfChannel and Panid the reply, and each layout starts
    /// at offset 0.
    /// </summary>
    public enum JoiningStateIndexes
    {
        /// <summary>
        /// 1-255 Seconds (1 to 254) or continuous (255)
        /// </summary>
        Period = 0,
        /// <summary>
        /// Bit0-1 = Network State (0 for not joining, 1 for starting to join) 
        /// </summary>
        Type= 1,
        /// <summary>
        /// Zigbee Rf Channel
        /// </summary>
        RfChannel = 0,
        /// <summary>
        /// Zigbee Panid
        /// </summary>
        Panid = 1

    }
}
