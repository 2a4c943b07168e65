namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// The request uses offsets 0 and 1, and the result is read from offset 0 of the reply.
    /// </summary>
    public enum RemoveNodeIndexes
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
        /// Result
        /// </summary>
        Result = 0
    }
}
