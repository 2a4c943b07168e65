/*
 * Holds the list-row state of one Bluetooth device and drives connect, disconnect and blink
 * actions for it through injected callbacks and services. Connection itself is handed to the
 * owner's callbacks; this class only marks itself busy and leaves the IsConnected update to
 * whoever handles the callback. Status, the command objects and the texts are recomputed on read,
 * so each setter raises change notifications for the derived properties that depend on it. When
 * connected, programming and network state come from the active controller rather than from the
 * device.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.ItemViewModels
{
    public class DeviceViewModel : BaseViewModel
    {
        /// <summary>
        /// Receive signal strength indication
        /// </summary>
        public enum DeviceSignal
        {
            Level1 = 1,
            Level2 = 2,
            Level3 = 3,
            Level4 = 4
        }

        private readonly IBluetoothService _bluetoothService;
        private readonly ICommandQueue _bleCommandQueue;
        private readonly ILuxEyeControllerManager _controllerManager;
        private readonly Action<DeviceViewModel> _connectAction;
        private readonly Action<DeviceViewModel> _diconnectAction;
        private CancellationTokenSource _cancellationTokenSource;

        public DeviceViewModel(IDevice device, Action<DeviceViewModel> connectAction, Action<DeviceViewModel> diconnectAction)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            _connectAction = connectAction;
            _diconnectAction = diconnectAction;
            IsOld = false;
            IsConnectButtonEnabled = true;
            // Services are resolved here, before the Device assignment below, because that
            // assignment triggers a refresh of the derived values.
            _bleCommandQueue = GetService<ICommandQueue>();
            _bluetoothService = GetService<IBluetoothService>();
            _controllerManager = GetService<ILuxEyeControllerManager>();
            // _isConnected is set only after this line, so SetDeviceValues here always sees the
            // device as disconnected and takes the name from DisplayName.
            Device = device;
            Type = device.GetDeviceType();

            _isConnected = device.State == DeviceState.Connected;
        }

        private DeviceSignal _signalStrength;
        private IDevice _device;
        private bool _isConnectButtonEnabled;
        private bool _isBlinking;
        private bool _isBusy;
        private bool _isConnected;
        private bool _isSelected;
        private string _name;
        private ICommand _blinkingForNetworkCommand;
        private ICommand _addThisControllerToNetwork;

        public string Name { get { return _name; } set { _name = value; RaisePropertyChanged("Name"); } }

        public bool IsOld { get; set; }

        public IDevice Device
        {
            get { return _device; }
            set
            {
                _device = value;
                SetDeviceValues();
                RaisePropertyChanged("Device");
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                RaisePropertyChanged("IsConnected");
                RaisePropertyChanged("ConnectText");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("IsInfoButtonVisible");
            }
        }

        /// <summary>
        /// True only in the admin build and only while connected, which is why the IsConnected
        /// setter also notifies this property.
        /// </summary>
        public bool IsInfoButtonVisible => Syrovio.IsAdminApp && IsConnected;

        public bool IsConnectButtonEnabled
        {
            get { return _isConnectButtonEnabled; }
            set
            {
                _isConnectButtonEnabled = value;
                RaisePropertyChanged("IsConnectButtonEnabled");
                // ToggleConnectionCommand builds a new Command on every read, so this notification
                // makes bindings fetch a new command and re-check CanExecute.
                RaisePropertyChanged("ToggleConnectionCommand");
            }
        }

        public bool IsConnecting { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
                RaisePropertyChanged("ToggleConnectionCommand");
                RaisePropertyChanged("BlinkingCommand");
                RaisePropertyChanged("Status");
            }
        }

        public bool IsBlinking
        {
            get { return _isBlinking; }
            private set
            {
                _isBlinking = value;
                RaisePropertyChanged("IsBlinking");
                RaisePropertyChanged("BlinkingText");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("BlinkingCommand");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;

                if (!value)
                {
                    // Deselecting the row cuts short a blink that is running. Selecting does
                    // nothing extra.
                    CancelBlink();
                }

                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsProgrammed
        {
            get
            {
                if (!IsConnected)
                {
                    return Device.IsProgrammed();
                }

                // Connected devices report through the controller manager's active controller, not
                // through the advertised device data.
                return _controllerManager.ActiveController.IsProgrammed;
            }
        }

        public bool IsInNetwork
        {
            get
            {
                if (!IsConnected)
                {
                    return Device.IsInNetwork();
                }

                return _controllerManager.ActiveController.IsInNetwork;
            }
        }

        public BtDeviceStatus Status
        {
            // Precedence is busy, then blinking, then disconnected, then connected. Because of
            // that, the start and stop phases of a blink also show as Connecting.
            get
            {
                if (IsBusy)
                {
                    return BtDeviceStatus.Connecting;
                }

                if (IsBlinking)
                {
                    return BtDeviceStatus.Blinking;
                }

                if (!IsConnected)
                {
                    return BtDeviceStatus.Disconnected;
                }

                return BtDeviceStatus.Connected;
            }
        }

        public string ConnectText
        {
            get
            {
                if (!IsConnected)
                {
                    return AppResources.Connect;
                }

                return AppResources.Disconnect;
            }
        }

        public string NetworkName { get; set; }

        public string BlinkingText => AppResources.StartBlinking;

        public DeviceSignal SignalStrength
        {
            get { return _signalStrength; }
            set
            {
                _signalStrength = value;
                RaisePropertyChanged("SignalStrength");
            }
        }

        public int RawSignalStrength => Device.Rssi;

        public EsmxType Type { get; set; }

        public ICommand ToggleConnectionCommand
        {
            get { return new Command(ToggleConnection, CanExecute); }
        }

        public ICommand BlinkingCommand
        {
            get { return new Command(BlinkAsync, CanBlink); }
        }

        private bool CanBlink()
        {
            return !IsBusy && !IsBlinking;
        }

        /// <summary>
        /// Keeps the name fixed while connected, then refreshes the signal level and notifies the
        /// values read live from the device.
        /// </summary>
        private void SetDeviceValues()
        {
            if (!IsConnected)
            {
                Name = _device.DisplayName();
            }

            SignalStrength = ConvertRssiToDeviceSignal(Device.Rssi);

            RaisePropertyChanged("RawSignalStrength");
            RaisePropertyChanged("IsProgrammed");
        }

        /// <summary>
        /// The ranges are tested from weakest upward, so a reading on a shared edge such as -85
        /// goes to the first range that admits it. For example, -70 gives Level2 and -55 gives
        /// Level3. Anything outside all four ranges, such as a positive reading, falls back to
        /// Level1.
        /// </summary>
        private static DeviceSignal ConvertRssiToDeviceSignal(int receivedSignalStrength)
        {
            if (receivedSignalStrength.IsBetween(-1000, -85))
            {
                return DeviceSignal.Level1;
            }

            if (receivedSignalStrength.IsBetween(-85, -60))
            {
                return DeviceSignal.Level2;
            }

            if (receivedSignalStrength.IsBetween(-60, -50))
            {
                return DeviceSignal.Level3;
            }

            if (receivedSignalStrength.IsBetween(-50, 0))
            {
                return DeviceSignal.Level4;
            }

            return DeviceSignal.Level1;
        }

        public async Task UpdateSignalAsync()
        {
            try
            {
                // The RSSI read goes through the shared BLE command queue instead of straight to
                // the device. If it fails, the catch logs a warning, SetDeviceValues is skipped
                // and nothing is rethrown.
                await _bleCommandQueue.EnqueueCommand(async () => await _device.UpdateRssiAsync(), "UpdateRssi", 5000);
                SetDeviceValues();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, nameof(UpdateSignalAsync));
            }
        }

        private bool CanExecute()
        {
            return !IsBusy && IsConnectButtonEnabled;
        }

        private void ToggleConnection()
        {
            // Nothing in this method clears IsBusy, so the connect button stays disabled until the
            // callback's handler resets it.
            IsBusy = true;

            if (IsConnected)
            {
                _diconnectAction.Invoke(this);
                return;
            }

            _connectAction.Invoke(this);
        }

        /// <summary>
        /// Marks the device busy while blinking starts, shows it as blinking for five seconds, then
        /// marks it busy again while blinking stops. Because the method is async void, every
        /// failure is caught here. A failure is logged and followed by a disconnect attempt.
        /// </summary>
        private async void BlinkAsync()
        {
            try
            {
                if (IsBlinking)
                {
                    return;
                }

                _cancellationTokenSource = new CancellationTokenSource();

                IsBusy = true;
                await _bluetoothService.StartBlinkDeviceAsync(Device);
                IsBusy = false;
                IsBlinking = true;

                try
                {
                    // A cancellation from CancelBlink is caught here, so it only shortens the wait
                    // and the device is still told to stop blinking.
                    await Task.Delay(5000, _cancellationTokenSource.Token);
                }
                catch (TaskCanceledException e)
                {
                    Mvx.Trace(e.Message);
                }

                IsBlinking = false;
                IsBusy = true;

                await _bluetoothService.StopBlinkDeviceAsync(Device);
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(BlinkAsync));

                Mvx.Trace(e.Message);

                try
                {
                    await _bluetoothService.DisconnectDeviceAsync(Device);
                }
                catch (Exception disconnectException)
                {
                    Track.TrackWarning(disconnectException, GetType().Name, nameof(BlinkAsync));
                }
            }
            finally
            {
                // The flags are cleared after disposal, and CancelBlink checks IsBlinking first,
                // so it does not use this source once it has been released.
                _cancellationTokenSource?.Dispose();

                IsBusy = false;
                IsBlinking = false;
            }
        }

        private void CancelBlink()
        {
            if (IsBlinking)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        public ICommand BlinkingForNetworkCommand => _blinkingForNetworkCommand ?? (_blinkingForNetworkCommand = new Command(BlinkingForNetwork));

        private void BlinkingForNetwork()
        {
        }

        /// <summary>
        /// Appends the network name in single quotes when the device reports that it is in a
        /// network.
        /// </summary>
        public string DeviceNetworkDescription => IsInNetwork ? AppResources.DeviceConnectedToNetwork + $" '{NetworkName}'" : AppResources.DeviceFreeForNetworkConnection;

        public ICommand AddThisControllerToNetworkCommand => _addThisControllerToNetwork ?? (_addThisControllerToNetwork = new Command(AddControllerToNetwork));

        private void AddControllerToNetwork()
        {
        }
    }
}
