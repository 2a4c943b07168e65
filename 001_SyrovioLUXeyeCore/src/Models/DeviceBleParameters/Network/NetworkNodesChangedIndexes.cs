namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Layout of the three-byte nodes-changed notification.
    /// </summary>
    public enum NetworkNodesChangedIndexes
    {
        /// <summary>
        /// Index of the device in the network nodes list (0 to 11 for controllers) (255 for peripherals) (255 invalid)
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// Index of the group in the device group list (0 to 3), valid only for peripherals (0 for a controller) 
        /// </summary>
        GIndex = 1,
        /// <summary>
        /// Join or leave
        /// </summary>
        EventType = 2
    }
}
