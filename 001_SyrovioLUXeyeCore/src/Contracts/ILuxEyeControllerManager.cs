/*
 * Tracks connected controllers and which one is active. It connects from a BLE device, disconnects
 * a controller, switches the active one, or enables demo mode for a controller type alone.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Plugin.BLE.Abstractions.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILuxEyeControllerManager
    {
        ILuxEyeController ActiveController { get; }

        ICollection<ILuxEyeController> ConnectedControllers { get; }

        Task ConnectAsync(IDevice bleDevice);

        Task DisconnectControllerAsync(ILuxEyeController controller);

        void SetActiveController(ILuxEyeController controller);

        void EnableDemoMode(EsmxType controllerType);
    }
}
