/*
 * Wraps the Plugin.BLE adapter for the app: it turns adapter callbacks into Prism event-aggregator
 * events and runs scan, connect, disconnect and blink operations one at a time through the command
 * queue, each with a label and a timeout argument. It tracks three pieces of state.
 * ConnectedDevice is the single primary connection. ConnectedDevices holds the devices connected
 * for blinking. PendingBlinkDevices holds the blink connections still in progress, and connect
 * events for those devices are held back. Every queued public operation first stops scanning,
 * which also publishes a scan-ended message with its flag set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Messages.Bluetooth;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Utils;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Events;
using Xamarin;

namespace Syrovio.LUXeye.Core.Services
{
    public class BluetoothService : IBluetoothService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommandQueue _bleCommandQueue;
        private readonly IAdapter _adapter;
        /// <summary>
        /// Holds devices only while StartBlinkDeviceAsync is connecting them, so OnDeviceConnected
        /// does not make a blink connection the primary ConnectedDevice.
        /// </summary>
        private HashSet<IDevice> PendingBlinkDevices { get; }

        public BluetoothService(IBluetoothLE ble, IEventAggregator eventAggregator, ICommandQueue commandQueue)
        {
            _eventAggregator = eventAggregator;
            _bleCommandQueue = commandQueue;

            _adapter = ble.Adapter;
            _adapter.DeviceDiscovered += (sender, args) => OnDeviceDiscovered(args.Device);
            _adapter.DeviceDisconnected += (sender, args) => OnDeviceDisconnected(args.Device);
            _adapter.DeviceConnectionLost += (sender, args) => OnDeviceLost(args.Device);
            _adapter.DeviceConnected += (sender, args) => OnDeviceConnected(args.Device);
            // The adapter's own timeout publishes the scan-ended message with true, which sets it
            // apart from a manual stop, where StopScanningForDevicesAsync passes false.
            _adapter.ScanTimeoutElapsed += (sender, args) => PublishScanTimeoutElapsed(true);

            // With DeviceComparer, the sets compare devices by Id, so two IDevice instances for
            // the same peripheral count as one entry.
            PendingBlinkDevices = new HashSet<IDevice>(new DeviceComparer());
            ConnectedDevices = new HashSet<IDevice>(new DeviceComparer());
        }

        /// <summary>
        /// Reflects only the primary connection; devices connected just for blinking do not make
        /// this true.
        /// </summary>
        public bool IsConnected => ConnectedDevice != null;
        public bool IsScanning => _adapter.IsScanning;
        public IDevice ConnectedDevice { get; private set; }
        public ICollection<IDevice> ConnectedDevices { get; }

        public ICollection<IDevice> GetKnownDevices()
        {
            // Copies the adapter's list into a new list, so callers iterate over a snapshot.
            return _adapter.DiscoveredDevices.ToList();
        }

        private void PublishScanTimeoutElapsed(bool isTriggeredByTimeout)
        {
            var scanningForDevicesEndedMessage = new ScanningForDevicesEndedMessage(isTriggeredByTimeout);
            _eventAggregator.GetEvent<ScanningForDevicesEndedEvent>().Publish(scanningForDevicesEndedMessage);
        }

        /// <summary>
        /// Also called directly by ConnectDeviceAsync for a device that is already connected, which
        /// publishes the connected event again without reconnecting.
        /// </summary>
        private void OnDeviceConnected(IDevice device)
        {
            if (!PendingBlinkDevices.Contains(device))
            {
                ConnectedDevice = device;
                _eventAggregator.GetEvent<DeviceConnectedEvent>().Publish(device);
            }
        }

        private void OnDeviceDisconnected(IDevice device)
        {
            // Captured before RemoveDisconnectedDevice clears ConnectedDevice; checking afterwards
            // would always give false. Disconnects of blink-only devices therefore publish
            // nothing.
            bool thisIsConnectedDevice = IsConnectedDevice(device);
            RemoveDisconnectedDevice(device);

            if (thisIsConnectedDevice)
            {
                _eventAggregator.GetEvent<DeviceDisconnectedEvent>().Publish(device);
            }
        }

        private void OnDeviceLost(IDevice device)
        {
            // Unlike a disconnect, a lost connection is published for any device, whether it was
            // primary, blinking or pending.
            RemoveDisconnectedDevice(device);
            _eventAggregator.GetEvent<DeviceLostEvent>().Publish(device);
        }

        /// <summary>
        /// Removes the device from every tracking state: the pending set, the blink set and the
        /// primary slot if its Id matches.
        /// </summary>
        private void RemoveDisconnectedDevice(IDevice device)
        {
            if (PendingBlinkDevices.Contains(device))
            {
                PendingBlinkDevices.Remove(device);
            }

            if (ConnectedDevices.Contains(device))
            {
                ConnectedDevices.Remove(device);
            }

            if (IsConnectedDevice(device))
            {
                ConnectedDevice = null;
            }
        }

        private void OnDeviceDiscovered(IDevice device)
        {
            EsmxType type = DeviceUtils.GetDeviceType(device);

            // Devices that DeviceUtils classifies as Unknown are dropped without any event.
            if (type != EsmxType.Unknown)
            {
                DeviceDiscoveredMessage deviceDiscoveredMessage = new DeviceDiscoveredMessage(device, type);
                _eventAggregator.GetEvent<DeviceDiscoveredEvent>().Publish(deviceDiscoveredMessage);
            }
        }

        private bool IsConnectedDevice(IDevice device)
        {
            // With no ConnectedDevice, the null-conditional gives null, and null == true is false.
            return ConnectedDevice?.Id.Equals(device.Id) == true;
        }

        public async Task StartScanningForDevicesAsync()
        {
            bool scanStarted = await _bleCommandQueue.EnqueueCommand(() =>
            {
                // Returning false when a scan is already running keeps the started event from
                // being published a second time.
                if (_adapter.IsScanning)
                {
                    return Task.FromResult(false);
                }

                try
                {
                    // The scan task is launched without being awaited, so the queued command
                    // finishes once scanning has started, and the catch sees only exceptions
                    // thrown while starting it.
                    _adapter.StartScanningForDevicesAsync();
                }
                catch (Exception ex)
                {
                    Mvx.Error(ex.Message);
                }

                return Task.FromResult(true);
            }, "Start scan", 5000);

            if (scanStarted)
            {
                _eventAggregator.GetEvent<ScanningForDevicesStartedEvent>().Publish();
            }
        }

        public async Task StopScanningForDevicesAsync()
        {
            await _bleCommandQueue.EnqueueCommand(() =>
            {
                return _adapter.StopScanningForDevicesAsync();
            }, "Stop scan", 5000);
            // Published after every stop request, even when no scan was running.
            PublishScanTimeoutElapsed(false);
        }

        public async Task ConnectDeviceAsync(IDevice device)
        {
            await StopScanningForDevicesAsync().ConfigureAwait(false);

            try
            {
                await _bleCommandQueue.EnqueueCommand(async () =>
                {
                    // A device already in the blink set or already primary is not reconnected.
                    // Instead the connected event is raised again, unless the device is still
                    // pending a blink.
                    if (ConnectedDevices.Contains(device) || IsConnectedDevice(device))
                    {
                        OnDeviceConnected(device);
                    }
                    else
                    {
                        await _adapter.ConnectToDeviceAsync(device).ConfigureAwait(false);
                    }
                }, "Connect", 10000).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                Track.InsightsTrack(ex, GetType().Name, "Connect");
                Mvx.Error($"Connect timeout: {ex.Message}");
                OnDeviceLost(device);
            }
            catch (Exception ex)
            {
                Track.InsightsTrack(ex, GetType().Name, "Connect");
                Mvx.Error($"Connect: {ex.GetBaseException()}");
                OnDeviceLost(device);
            }
        }

        public async Task DisconnectDeviceAsync(IDevice device)
        {
            await StopScanningForDevicesAsync();

            try
            {
                await _bleCommandQueue.EnqueueCommand(async () =>
                {
                    await _adapter.DisconnectDeviceAsync(device);
                }, "Disconnect", 5000);
            }
            catch (Exception ex)
            {
                Track.InsightsTrack(ex, GetType().Name, "Disconnect");
                Mvx.Error($"Disconnect: {ex.Message}");
                // Unlike connect failures, disconnect failures leave the tracking state unchanged
                // and show the user a short error dialog.
                Mvx.Resolve<IUserDialogs>().ShowError("BLE exception. Please try again.", 2000);
            }
        }

        public async Task StartBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForDevicesAsync();
            
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                // A device already pending makes the whole command a no-op, so overlapping blink
                // requests do not connect it twice.
                if (!PendingBlinkDevices.Contains(device))
                {
                    // Added before connecting, so the connected callback raised for this
                    // connection is ignored rather than promoting the device to ConnectedDevice.
                    PendingBlinkDevices.Add(device);

                    try
                    {
                        if (!ConnectedDevices.Contains(device))
                        {
                            // When the device is already the primary connection, that link is
                            // reused and the device is only recorded as blinking.
                            if (!IsConnectedDevice(device))
                            {
                                await _adapter.ConnectToDeviceAsync(device);
                            }

                            ConnectedDevices.Add(device);
                        }
                    }
                    finally
                    {
                        // Runs even if the connection fails; the exception then propagates out of
                        // the queued command and no blink write happens.
                        PendingBlinkDevices.Remove(device);
                    }

                    await WriteBlinkCommandAsync(device, true);
                }
            }, "Start Blink", 5000);
        }

        public async Task StopBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForDevicesAsync();
            
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                // The off command is written only to devices recorded as blinking.
                if (ConnectedDevices.Contains(device))
                {
                    await WriteBlinkCommandAsync(device, false);
                    ConnectedDevices.Remove(device);
                }

                // The device is disconnected unless it is the primary connection, so stopping a
                // blink does not drop the main link. The disconnect is attempted even for a device
                // that was never in the blink set.
                if (!IsConnectedDevice(device))
                {
                    Mvx.Trace("Have to disconnect " + device.Name);
                    await _adapter.DisconnectDeviceAsync(device);
                }
            }, "Stop Blink", 5000);
        }

        private async Task WriteBlinkCommandAsync(IDevice device, bool enabled)
        {
            var service = await device.GetServiceAsync(UuidRegistry.Gatt.Service.IdentifyDevice);
            var characteristic = await service.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.IdentifyDevice);
            // Writes a single byte, 1 to enable or 0 to disable, to the identify characteristic of
            // the identify service.
            await characteristic.WriteAsync(new byte[] { (byte)(enabled ? 1 : 0) });
        }

        public async Task<string> GetDeviceSerialNumberAsync(IDevice device)
        {
            // This read goes through a ParameterFactory for the device, not through the command
            // queue, and does not stop scanning.
            ParameterFactory factory = new ParameterFactory(device);
            return await factory.CreateParameter<string>(DeviceInfoPropertyIds.SerialNumber).GetAsync();
        }

        public Task ConnectToDeviceByIdAsync(Guid deviceId, CancellationToken token)
        {
            // Like the serial number read, this bypasses the command queue and does not stop
            // scanning first.
            return _adapter.ConnectToKnownDeviceAsync(deviceId, token);
        }
    }

    /// <summary>
    /// Equality and hash both use only the device Id, which keeps HashSet lookups consistent. A
    /// null argument throws because Id is dereferenced.
    /// </summary>
    public class DeviceComparer : IEqualityComparer<IDevice>
    {
        public bool Equals(IDevice x, IDevice y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(IDevice obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
