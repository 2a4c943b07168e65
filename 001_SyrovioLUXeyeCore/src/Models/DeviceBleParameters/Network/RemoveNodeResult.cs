namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Result code of node removal; only zero is defined.
    /// </summary>
    public enum RemoveNodeResult
    {
        /// <summary>
        /// Leave Ok
        /// </summary>
        Ok = 0
    }
}
