namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Byte offsets in the controller description payload.
    /// </summary>
    public enum ControllerDescriptionIndexes
    {
        /// <summary>
        /// Z Index
        /// </summary>
        ZIndex = 0,
        /// <summary>
        /// 25 bytes
        /// </summary>
        Data = 1
    }
}
