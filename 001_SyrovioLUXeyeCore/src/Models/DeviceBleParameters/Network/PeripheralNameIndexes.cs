namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// The name starts after the two index bytes.
    /// </summary>
    public enum PeripheralNameIndexes
    {
        /// <summary>
        /// Z Index
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// G Index
        /// </summary>
        GIndex = 1,
        /// <summary>
        /// Name
        /// </summary>
        Name = 2

    }
}
