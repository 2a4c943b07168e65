namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Result code of a join; only zero is defined.
    /// </summary>
    public enum JoiningNetworkNodeResult
    {
        /// <summary>
        /// Join Ok
        /// </summary>
        Ok = 0
    }
}
