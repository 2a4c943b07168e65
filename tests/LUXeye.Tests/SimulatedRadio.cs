/*
 * Implements the BLE plugin's IBluetoothLE and IAdapter over an AdapterMock: scanning, connecting
 * and disconnecting are passed on to the mock, and each device the mock reports is handed out
 * wrapped in a PhoneDevice. Wrappers are cached per DeviceMock, so events, DiscoveredDevices and
 * connect results give the same IDevice for one simulated device. Simulation turns that IDevice
 * back into its DeviceMock for calls into the mock. The radio always reports Bluetooth as on, and
 * DeviceConnectionLost is raised only by LoseConnection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Syrovio.LUXeye.Core.Demo.Devices;

namespace LUXeye.Tests
{
    /// <summary>
    /// A phone's radio with two LUXeye devices in range (a LUXeye S "Office" and a LUXeye D "Hall"),
    /// simulated by the project's own demo devices behind plain IDevices, so the app treats them as
    /// real (online) devices and not as its demo mode.
    /// </summary>
    public class SimulatedRadio : IBluetoothLE, IAdapter
    {
        /// <summary>
        /// Scan, connect and disconnect calls, and the device list, all come from this mock.
        /// </summary>
        private readonly AdapterMock _simulation;
        /// <summary>
        /// Keyed by the DeviceMock, so each simulated device gets one wrapper for the radio's
        /// lifetime; entries are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<DeviceMock, PhoneDevice> _devices = new ConcurrentDictionary<DeviceMock, PhoneDevice>();

        public SimulatedRadio(DeviceMock.DeviceInfoStates state = DeviceMock.DeviceInfoStates.IsNotFactoryNewAdminPwdUserPwd)
        {
            // The state is handed to the AdapterMock, which sets up the simulated devices with it.
            _simulation = new AdapterMock(state);
            // Re-raised with this radio as sender and the device replaced by its cached wrapper,
            // so listeners never receive a bare DeviceMock.
            _simulation.DeviceDiscovered += (s, e) => DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = Wrap(e.Device) });
            _simulation.DeviceConnected += (s, e) => DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = Wrap(e.Device) });
            _simulation.DeviceDisconnected += (s, e) => DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = Wrap(e.Device) });
            _simulation.ScanTimeoutElapsed += (s, e) => ScanTimeoutElapsed?.Invoke(this, e);
        }

        /// <summary>
        /// Fixed values: the app always finds Bluetooth on and available, and StateChanged is never
        /// raised.
        /// </summary>
        public BluetoothState State => BluetoothState.On;
        public bool IsAvailable => true;
        public bool IsOn => true;
        public IAdapter Adapter => this;
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning => _simulation.IsScanning;
        /// <summary>
        /// A new list on each read, but it holds the cached wrappers; a listed device that is not a
        /// DeviceMock makes Wrap throw.
        /// </summary>
        public IReadOnlyList<IDevice> DiscoveredDevices => _simulation.DiscoveredDevices.Select(Wrap).ToList();

        /// <summary>The simulated device behind a device the app sees (its property storage).</summary>
        public static DeviceMock Simulation(IDevice device) => ((PhoneDevice)device).Simulation;

        /// <summary>The device goes out of range: the connection is lost.</summary>
        public void LoseConnection(IDevice device)
        {
            // Raised here alone, without calling the mock, so the mock's own state of the device
            // is left as it was.
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device });
        }

        public Task StartScanningForDevicesAsync() => _simulation.StartScanningForDevicesAsync();
        public Task StopScanningForDevicesAsync() => _simulation.StopScanningForDevicesAsync();
        /// <summary>
        /// The device must be a PhoneDevice, because Simulation casts it to one.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device) => _simulation.ConnectToDeviceAsync(Simulation(device));
        public Task DisconnectDeviceAsync(IDevice device) => _simulation.DisconnectDeviceAsync(Simulation(device));

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken)
        {
            return Wrap(await _simulation.ConnectToKnownDeviceAsync(deviceGuid, cancellationToken));
        }

        /// <summary>
        /// GetOrAdd creates the wrapper the first time a device is seen and returns the stored one
        /// after that.
        /// </summary>
        private IDevice Wrap(IDevice device) => _devices.GetOrAdd((DeviceMock)device, d => new PhoneDevice(d));

        /// <summary>
        /// Each property is read from the DeviceMock on every access instead of being copied when
        /// the wrapper is built.
        /// </summary>
        private class PhoneDevice : IDevice
        {
            public PhoneDevice(DeviceMock simulation) { Simulation = simulation; }
            public DeviceMock Simulation { get; }
            public Guid Id => Simulation.Id;
            public string Name => Simulation.Name;
            public DeviceState State => Simulation.State;
            public int Rssi => Simulation.Rssi;
            public Task<bool> UpdateRssiAsync() => Simulation.UpdateRssiAsync();
            public Task<IService> GetServiceAsync(Guid id) => Simulation.GetServiceAsync(id);
        }
    }
}
