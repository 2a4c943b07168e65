using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Connection state of a controller.
    /// </summary>
    public enum ControllerState
    {
        /// <summary>
        /// Controller is not available
        /// </summary>
        Offline,
        
        /// <summary>
        /// Controller is in demo mode
        /// </summary>
        Demo,
        
        /// <summary>
        /// Controller is connected via Bluetooth
        /// </summary>
        Online
    }
}
