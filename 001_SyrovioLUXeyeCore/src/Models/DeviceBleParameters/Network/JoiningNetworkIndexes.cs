namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Request offsets and the result offset share index 0 because they belong to different
    /// payloads.
    /// </summary>
    public enum JoiningNetworkIndexes
    {
        /// <summary>
        /// Zigbee Rf Channel
        /// </summary>
        RfChannel = 0,
        /// <summary>
        /// Zigbee Panid
        /// </summary>
        Panid = 1,
        /// <summary>
        /// Result
        /// </summary>
        Result = 0
    }
}
