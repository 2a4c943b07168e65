namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Synchronization mode sent in the controller synch payload.
    /// </summary>
    public enum SynchType
    {
        /// <summary>
        /// No Synch
        /// </summary>
        NoSynch = 0,
        /// <summary>
        /// Fully Synchronized
        /// </summary>
        FullySynched = 1,
        /// <summary>
        /// Only Send information
        /// </summary>
        OnlySend = 2,
        /// <summary>
        /// Only Listen to other's information
        /// </summary>
        OnlyListen = 3
    }
}
