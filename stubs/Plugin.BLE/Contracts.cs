// Stand-in for Plugin.BLE (Plugin.BLE.Abstractions.Contracts): the Bluetooth LE interfaces the
// app calls and its demo stack implements, with only the members used.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState
    {
        Unknown,
        Off,
        On
    }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        bool IsAvailable { get; }
        bool IsOn { get; }
        IAdapter Adapter { get; }
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        event EventHandler ScanTimeoutElapsed;

        bool IsScanning { get; }
        IReadOnlyList<IDevice> DiscoveredDevices { get; }

        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device);
        Task DisconnectDeviceAsync(IDevice device);
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        DeviceState State { get; }
        int Rssi { get; }
        Task<bool> UpdateRssiAsync();
        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        byte[] Value { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
        bool CanUpdate { get; }
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Task<byte[]> ReadAsync();
        Task<bool> WriteAsync(byte[] data);
        Task StartUpdatesAsync();
    }
}
