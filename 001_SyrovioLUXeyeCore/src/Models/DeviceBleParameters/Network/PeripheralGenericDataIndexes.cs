namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Leading index bytes shared by the per-peripheral payloads.
    /// </summary>
    public enum PeripheralGenericDataIndexes
    {
        /// <summary>
        /// Z Index
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// G Index
        /// </summary>
        GIndex = 1
    }
}
