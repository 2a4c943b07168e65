/*
 * Bluetooth contract over Plugin.BLE devices. It covers scanning, connecting and disconnecting,
 * starting and stopping a device blink, and listing known and connected devices. It can also read
 * a device's serial number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IBluetoothService
    {
        bool IsConnected { get; }

        bool IsScanning { get; }

        IDevice ConnectedDevice { get; }

        ICollection<IDevice> ConnectedDevices { get; }

        Task StartScanningForDevicesAsync();

        Task StopScanningForDevicesAsync();

        Task ConnectDeviceAsync(IDevice device);

        Task DisconnectDeviceAsync(IDevice device);

        Task StartBlinkDeviceAsync(IDevice device);

        Task StopBlinkDeviceAsync(IDevice device);

        ICollection<IDevice> GetKnownDevices();

        /// <summary>
        /// Connects by Guid instead of an IDevice and takes a token to cancel the attempt.
        /// </summary>
        Task ConnectToDeviceByIdAsync(Guid deviceId, System.Threading.CancellationToken token);

        Task<string> GetDeviceSerialNumberAsync(IDevice device);
    }
}
