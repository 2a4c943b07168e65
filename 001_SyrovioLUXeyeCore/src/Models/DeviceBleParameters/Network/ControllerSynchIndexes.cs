namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Byte 0 selects the controller, byte 1 holds a SynchType value.
    /// </summary>
    public enum ControllerSynchIndexes
    {
        /// <summary>
        /// Index to start network configuration for
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// Synchronization
        /// </summary>
        SynchType = 1
    }
}
