/*
 * Describes one LUXeye controller, which State marks as offline, in demo mode or online over
 * Bluetooth. Read-only properties expose identity, password and mode flags, live data, parameter
 * proxies and characteristic handlers. Async methods change its state, run calibration and PIR
 * tests, reboot, and read, persist or apply device info and configuration. IsAuthenticated is the
 * only property callers can set.
 */
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILuxEyeController
    {
        Guid Id { get; }

        string Name { get; }

        EsmxType Type { get; }

        ControllerState State { get; }

        IDevice BleDevice { get; }

        IParameterFactory ParameterFactory { get; }

        string SerialNumber { get; }

        bool HasAdminPassword { get; }

        bool HasUserPassword { get; }

        bool IsPresentationModeActive { get; }
        
        bool IsAuthenticated { get; set; }

        bool IsProgrammed { get; }

        bool IsInNetwork { get; }

        Network Network { get; }

        LiveData LiveData { get; }
        
        ControllerInfoProxy DeviceInfo { get; }

        ConfigurationParametersProxy Configuration { get; }

        PcsParameter<byte> ErrorMuteFlags { get; }

        PcsParameter<bool> PresentationMode { get; }

        GenericCharacteristicHandler<byte> LightLevel { get; }

        GenericCharacteristicHandler<LightState> LightState { get; }

        /// <summary>
        /// Takes a DeviceInfo model, while the DeviceInfo property exposes a ControllerInfoProxy
        /// instead.
        /// </summary>
        void SetDeviceInfo(DeviceInfo deviceInfo);

        // State changers
        Task EnableIsInNetworkStateAsync();

        Task ChangeFactoryNewStateAsync();

        Task ActivatePresentationModeAsync();

        Task StopPresentationModeAsync();

        // Parameter convenience functions
        Task StartNotificationsAsync(bool lightLevelOnly = false);

        /// <summary>
        /// Synchronous, unlike the start call; lightLevelOnly also defaults to false here.
        /// </summary>
        void StopNotifications(bool lightLevelOnly = false);

        Task StartCalibrationAsync();
        
        Task StartPirTestAsync();
        
        Task StopPirTestAsync();

        Task StopTestModeAsync();

        Task RebootAsync();

        /// <summary>
        /// The description is read as well unless readDescription is false.
        /// </summary>
        Task ReadDeviceInfoAsync(bool readDescription = true);

        /// <summary>
        /// If the token is omitted, the default token is used, which never cancels.
        /// </summary>
        Task PersistDeviceInfoAsync(System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken());

        Task UpdateDeviceInfoAsync();

        Task UpdateDeviceInfoNameAsync();

        Task ApplyAsync(Configuration configuration);

        Task ApplyFastAsync(Configuration configuration);

        Task LoadConfigurationParametersFastAsync(bool forceLoad = false);
    }
}
