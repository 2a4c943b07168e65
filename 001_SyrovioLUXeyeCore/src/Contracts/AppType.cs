using System;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Selects admin or user behaviour of the app.
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// Native service app that gives you admin access (e.g. calibration)
        /// </summary>
        Admin, 

        /// <summary>
        /// Version of the app that is never installed but launched on the phone directly after initial programming of the controller
        /// </summary>
        User
    }
}
