namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Connection type of a peripheral.
    /// </summary>
    public enum PeripheralConnectionType
    {
        /// <summary>
        /// Network Connection Type, Wireless
        /// </summary>
        Wireless = 0,
        /// <summary>
        /// Network Connection Type, Wired
        /// </summary>
        Wired = 1
    }
}
