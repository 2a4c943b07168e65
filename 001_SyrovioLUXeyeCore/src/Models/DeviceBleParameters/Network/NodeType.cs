namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Kind of network node.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// Peripheral
        /// </summary>
        Peripheral = 0,
        /// <summary>
        /// Controller
        /// </summary>
        Controller = 1
    }
}
