namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Byte offsets in the 15-byte network data: the PAN id uses bytes 2 and 3, the extended PAN id
    /// bytes 4 to 11, then three single bytes.
    /// </summary>
    public enum NetworkDataIndexes
    {
        /// <summary>
        /// Bit0-1: Zone State (0 for not connected, 1 for connected),
        /// </summary>
        ZoneStatus = 0,
        /// <summary>
        /// Zigbee Rf Channel (0 to 15) (currently fixed value)
        /// </summary>
        RfChannel = 1,
        /// <summary>
        /// Zigbee Panid 0x0000 to 0xFFFF
        /// </summary>
        Panid = 2,
        /// <summary>
        /// extended Pan ID, 64 bits (0x000000000000000 to 0xFFFFFFFFFFFFFFFFF)
        /// </summary>
        Epid = 4,
        /// <summary>
        /// Network Size
        /// </summary>
        NumberControllers = 12,
        /// <summary>
        /// Index of the device in the network controllers data list (0 to 11) (255 invalid)
        /// </summary>
        MyZIndex = 13,
        /// <summary>
        /// Version of the data in the network (i.e controllers and peripherals data)
        /// </summary>
        DataVersion = 14
    }
}
