using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using System;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// A cleared Wired bit means wireless, so None describes an output, always-awake, wireless
    /// node.
    /// </summary>
    [Flags]
    public enum PeripheralTypeBit : byte
    {
        /// <summary>
        /// Network Wireless flag
        /// </summary>
        None = 0,
        /// <summary>
        /// Network Wired flag
        /// </summary>
        Wired = 1 << 0,
        /// <summary>
        /// Network input flag, can get events
        /// </summary>
        Input = 1 << 1,
        /// <summary>
        /// Network sleepy flag
        /// </summary>
        Sleepy = 1 << 2
    }
}
