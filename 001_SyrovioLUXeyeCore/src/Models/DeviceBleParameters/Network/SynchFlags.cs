using System;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Bit flags of the controller synchronization options; they can be combined.
    /// </summary>
    [Flags]
    public enum SynchFlags : byte
    {
        /// <summary>
        /// no synch options
        /// </summary>
        None = 0,
        /// <summary>
        /// Pir Send
        /// </summary>
        PirSend = 1 << 0,
        /// <summary>
        /// Pir Listen
        /// </summary>
        PirListen = 1 << 1,
        /// <summary>
        /// Light Level Send
        /// </summary>
        PbSend = 1 << 2,
        /// <summary>
        /// Light Level Listen
        /// </summary>
        PbListen = 1 << 3
    }
}
