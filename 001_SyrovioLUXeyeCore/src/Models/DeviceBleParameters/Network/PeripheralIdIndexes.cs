namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// The model id starts at offset 0.
    /// </summary>
    public enum PeripheralIdIndexes
    {
        /// <summary>
        /// Model Id
        /// </summary>
        ModelId = 0,
    }
}
