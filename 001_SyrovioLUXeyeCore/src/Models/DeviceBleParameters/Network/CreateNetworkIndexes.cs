namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// State and Name describe one layout, RfChannel and Panid another, which is why offsets 0 and
    /// 1 are reused.
    /// </summary>
    public enum CreateNetworkIndexes
    {
        /// <summary>
        /// State
        /// </summary>
        State = 0,
        /// <summary>
        /// Network name
        /// </summary>
        Name = 1,
        /// <summary>
        /// Rf Channel
        /// </summary>
        RfChannel = 0,
        /// <summary>
        /// Pan Id (reserved)
        /// </summary>
        Panid = 1,
    }
}
