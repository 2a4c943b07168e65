// Stand-in for Plugin.BLE (Plugin.BLE: CrossBluetoothLE): this machine's radio. It is on, a scan
// finds no peripherals and ends at once, and a connect fails because there is nothing to reach.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>This machine's radio; a test may put a simulated one in its place.</summary>
        public static IBluetoothLE Current { get; set; } = new LocalBluetoothLE();
    }

    internal class LocalBluetoothLE : IBluetoothLE
    {
        public BluetoothState State => BluetoothState.On;
        public bool IsAvailable => true;
        public bool IsOn => true;
        public IAdapter Adapter { get; } = new LocalAdapter();
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    internal class LocalAdapter : IAdapter
    {
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get; private set; }
        public IReadOnlyList<IDevice> DiscoveredDevices { get; } = new List<IDevice>();

        public async Task StartScanningForDevicesAsync()
        {
            IsScanning = true;
            // No peripheral answers here; the scan ends as if its time ran out.
            await Task.Yield();
            IsScanning = false;
            ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
        }

        public Task StopScanningForDevicesAsync()
        {
            IsScanning = false;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device)
        {
            return Task.FromException(new InvalidOperationException($"Device {device?.Id} is not reachable: no Bluetooth peripherals on this machine."));
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            // Nothing is ever connected through this radio.
            return Task.CompletedTask;
        }

        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken)
        {
            return Task.FromException<IDevice>(new InvalidOperationException($"Device {deviceGuid} is not reachable: no Bluetooth peripherals on this machine."));
        }
    }
}
