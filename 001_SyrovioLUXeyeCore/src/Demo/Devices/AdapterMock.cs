/*
 * Simulates a Bluetooth adapter over two fixed demo devices that share one random network id. A
 * scan clears the discovered list, adds each device after one advertising interval, then waits out
 * the rest of the scan time before raising ScanTimeoutElapsed. A cancellation token source held in
 * a field lets StopScanningForDevicesAsync end that wait early. The discovered list is locked on
 * every access, since the scan adds to it while callers read it. Connecting and disconnecting only
 * change the DeviceMock state and raise the matching event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.LUXeye.Core.Demo.Devices
{
    /// <summary>
    /// Simulated Bluetooth adapter with a LUXeye Sense 10A and a LUXeye Sense DALI in range. A scan
    /// discovers both, one advertising interval apart, and ends after the scan timeout; connecting
    /// and disconnecting change a device's state and raise the adapter's events.
    /// </summary>
    public class AdapterMock : IAdapter
    {
        private const int AdvertisingInterval = 200;
        private const int ScanTimeout = 10000;
        private readonly IList<DeviceMock> _devicesInRange;
        private readonly List<IDevice> _discoveredDevices = new List<IDevice>();
        private CancellationTokenSource _scanCancellationTokenSource;

        public AdapterMock(DeviceMock.DeviceInfoStates state)
        {
            // A fresh id per adapter, so each demo session gets new device ids while both devices
            // stay in one network.
            var networkId = Guid.NewGuid();
            _devicesInRange = new DeviceMock[]
            {
                new EsmsDeviceMock(state, "Office", networkId, 0),
                new EsmdDeviceMock(state, "Hall", networkId, 1)
            };
        }

        #region Properties

        public bool IsScanning { get; private set; }

        /// <summary>
        /// The devices found by the current or last scan.
        /// </summary>
        public IReadOnlyList<IDevice> DiscoveredDevices
        {
            get
            {
                lock (_discoveredDevices)
                {
                    // Copies under the lock, so a caller gets a snapshot that the running scan
                    // can't change while it is enumerated.
                    return _discoveredDevices.ToList();
                }
            }
        }

        #endregion

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        /// <summary>
        /// Runs for the whole scan. A scan already running is left alone; a stopped scan ends
        /// without ScanTimeoutElapsed.
        /// </summary>
        public async Task StartScanningForDevicesAsync()
        {
            if (IsScanning)
            {
                return;
            }

            IsScanning = true;
            var cancellationTokenSource = new CancellationTokenSource();
            // The local copy lets the finally block tell whether this scan still owns the field
            // after a stop or a newer scan.
            _scanCancellationTokenSource = cancellationTokenSource;
            lock (_discoveredDevices)
            {
                _discoveredDevices.Clear();
            }

            try
            {
                foreach (var device in _devicesInRange)
                {
                    // The delay comes before each device, so the first is found at 200 ms and the
                    // second at 400 ms; a cancel during it throws TaskCanceledException, which is
                    // caught below.
                    await Task.Delay(AdvertisingInterval, cancellationTokenSource.Token);
                    lock (_discoveredDevices)
                    {
                        _discoveredDevices.Add(device);
                    }
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }

                // Waits 10000 - 200 * 2 = 9600 ms, so the timeout falls 10 s after the scan
                // started.
                await Task.Delay(ScanTimeout - AdvertisingInterval * _devicesInRange.Count, cancellationTokenSource.Token);
                // Cleared before the event, so a handler that starts a new scan isn't turned away
                // by the IsScanning check.
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                // Only the scan whose source is still current resets the state; after a stop the
                // field is null, and after a restart it belongs to the newer scan, which must stay
                // marked as scanning.
                if (_scanCancellationTokenSource == cancellationTokenSource)
                {
                    IsScanning = false;
                    _scanCancellationTokenSource = null;
                }
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            // Cancelling wakes the running scan's delay; no event follows, since the exception is
            // swallowed.
            _scanCancellationTokenSource?.Cancel();
            _scanCancellationTokenSource = null;
            IsScanning = false;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device)
        {
            var deviceMock = device as DeviceMock;
            if (deviceMock == null)
            {
                throw new ArgumentException("Only demo devices can be reached.", nameof(device));
            }

            // Sets Connected and raises DeviceConnected on every call, also for a device already
            // connected.
            deviceMock.State = DeviceState.Connected;
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = device });
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            var deviceMock = device as DeviceMock;
            // A device that isn't a DeviceMock, or isn't connected, is left as it is and raises no
            // event.
            if (deviceMock?.State == DeviceState.Connected)
            {
                deviceMock.State = DeviceState.Disconnected;
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Keeps trying until cancelled when no device with this id is in range, as a radio does.
        /// </summary>
        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken)
        {
            var device = _devicesInRange.FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null)
            {
                // Without a cancellable token this never returns; cancelling throws
                // TaskCanceledException out of the method, so the connect below is reached only
                // with a found device.
                await Task.Delay(Timeout.Infinite, cancellationToken);
            }

            await ConnectToDeviceAsync(device);
            return device;
        }
    }
}
