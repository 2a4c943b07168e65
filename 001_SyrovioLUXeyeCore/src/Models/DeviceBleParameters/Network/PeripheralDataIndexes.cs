namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Offsets in the 10-byte peripheral data: the node id uses bytes 0 and 1, the MAC bytes 2 to
    /// 7, then version and vendor.
    /// </summary>
    public enum PeripheralDataIndexes
    {
        /// <summary>
        /// Node Id
        /// </summary>
        NodeId = 0,
        /// <summary>
        /// Mac Address
        /// </summary>
        MacAddress = 2,
        /// <summary>
        /// Software version
        /// </summary>
        Version = 8,
        /// <summary>
        /// vendor Id
        /// </summary>
        Vendor = 9
    }
}
