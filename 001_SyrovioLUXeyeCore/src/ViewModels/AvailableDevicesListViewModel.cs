/*
 * Keeps the list of nearby Bluetooth devices for a screen. The list is seeded in Start from the
 * connected and known devices, then kept current by aggregator events and controller state
 * changes. Newly seen devices are inserted, and devices whose signal changes are moved, so that a
 * larger RawSignalStrength sits higher, while a connected device stays pinned at index 0. Each
 * DeviceViewModel receives the ConnectDevice and DisconnectDevice callbacks. Scanning repeats:
 * each ended scan waits ScanningPeriod and starts another while ShouldScan holds, and Suspended
 * and Close clear that flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.Bluetooth;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;
using Plugin.Badge.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class AvailableDevicesListViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Threshold for signal changes. A new Rssi must differ from the stored one by more than
        /// this to trigger a reposition, and during ordering a device passes a neighbour only when
        /// it is stronger by at least this much.
        /// </summary>
        private const int IgnoredDeltaSignal = 1;

        private readonly IBluetoothService _bluetoothService;
        private DeviceViewModel _connectedItem;
        private DeviceViewModel _selectedDevice;
        private ObservableCollection<DeviceViewModel> _devices;
        private SelectEsmxTypeViewModel.Parameter _selectEsmxTypeViewModelParameters;

        public AvailableDevicesListViewModel(IBluetoothService bleService)
        {
            _bluetoothService = bleService;
            // Passed to Task.Delay after each scan ends, so it is the pause in milliseconds
            // between scans.
            ScanningPeriod = 5000;
            ShouldScan = true;
            Title = AppResources.ListOfDevices;
            Devices = new ObservableCollection<DeviceViewModel>();
        }

        public int ScanningPeriod { get; set; }

        public ObservableCollection<DeviceViewModel> Devices
        {
            get => _devices;
            set
            {
                _devices = value;
                RaisePropertyChanged(nameof(Devices));
            }
        }

        /// <summary>
        /// Computed on read and not raised when Devices changes, so the methods that add or remove
        /// devices raise it by hand.
        /// </summary>
        public bool NoDevicesAvailable => Devices.Count == 0 && ConnectedItem == null;

        public DeviceViewModel ConnectedItem
        {
            get => _connectedItem;
            set
            {
                _connectedItem = value;
                RaisePropertyChanged(nameof(ConnectedItem));
            }
        }

        /// <summary>
        /// Keeps IsSelected exclusive: the previous device is unmarked before the new one is
        /// marked, and null just clears it. No change notification is raised.
        /// </summary>
        public DeviceViewModel SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                if (_selectedDevice != null)
                {
                    _selectedDevice.IsSelected = false;
                }
                _selectedDevice = value;
                if (_selectedDevice != null)
                {
                    _selectedDevice.IsSelected = true;
                }
            }
        }

        public bool IsScanning => _bluetoothService.IsScanning;

        public bool ShouldScan { get; private set; }

        private ICommand _goInDemoModeCommand;
        public ICommand GoInDemoModeCommand
        {
            get
            {
                return _goInDemoModeCommand ?? (_goInDemoModeCommand = new Command(SelectDeviceType));
            }
        }

        /// <summary>
        /// The parameter object is kept in a field because the close callback reads the EsmxType
        /// chosen in the modal from it.
        /// </summary>
        private void SelectDeviceType()
        {
            _selectEsmxTypeViewModelParameters = new SelectEsmxTypeViewModel.Parameter(true) { OnClose = OnCloseSelectEsmxTypeView };
            this.ShowModalViewModel<SelectEsmxTypeViewModel>(_selectEsmxTypeViewModelParameters);
        }

        /// <summary>
        /// Depends on SelectDeviceType having run first; otherwise the parameter field is still
        /// null.
        /// </summary>
        private void OnCloseSelectEsmxTypeView()
        {
            ControllerManager.EnableDemoMode(_selectEsmxTypeViewModelParameters.EsmxType);
            Close();
        }

        public override void Start()
        {
            base.Start();
            EventAggregator.Subscribe<DeviceAuthenticationCancelledEvent, IDevice>(OnAuthenticationCancelled);
            EventAggregator.Subscribe<DeviceDisconnectedEvent, IDevice>(OnDeviceDisconnected);
            EventAggregator.Subscribe<DeviceDiscoveredEvent, DeviceDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<ScanningForDevicesStartedEvent>(OnScanningForDevicesStarted);
            EventAggregator.Subscribe<ScanningForDevicesEndedEvent, ScanningForDevicesEndedMessage>(
                OnScanningForDevicesEnded);

            // The connected device goes in at index 0 before the known devices are added.
            // AddOrUpdateDevicePositionOnList then skips it, and DeviceDiscovered finds it by Id
            // instead of adding it a second time.
            if (_bluetoothService.IsConnected)
            {
                ConnectedItem = new DeviceViewModel(
                    _bluetoothService.ConnectedDevice, ConnectDevice, DisconnectDevice);
                ConnectedItem.IsConnected = true;
                Devices.Insert(0, ConnectedItem);
                TryUpdateConnectedItemName();
            }

            foreach (IDevice device in _bluetoothService.GetKnownDevices())
            {
                // Known devices of Unknown type are left off the list.
                EsmxType deviceType = DeviceUtils.GetDeviceType(device);
                if (deviceType == EsmxType.Unknown)
                {
                    continue;
                }
                DeviceDiscovered(device, deviceType);
            }
        }

        /// <summary>
        /// Undoes the state that ConnectDevice set, including the connect buttons it disabled on
        /// every device.
        /// </summary>
        private void OnAuthenticationCancelled(IDevice device)
        {
            DeviceViewModel deviceMatch = Devices.SingleOrDefault(d => d.Device.Id == device.Id);
            if (deviceMatch == null)
            {
                return;
            }
            deviceMatch.IsBusy = false;
            deviceMatch.IsConnected = false;
            deviceMatch.IsConnecting = false;

            EnableConnectButtonsForAllDevices(true);
        }

        private void DisconnectDevice(DeviceViewModel deviceViewModel)
        {
            _bluetoothService.DisconnectDeviceAsync(deviceViewModel.Device);
        }

        /// <summary>
        /// Allows one connection at a time by disconnecting the current device first. Neither call
        /// is awaited, so the method returns before the connection completes and the flags are
        /// settled later by the handlers below.
        /// </summary>
        private void ConnectDevice(DeviceViewModel deviceViewModel)
        {
            if (ConnectedItem != null)
            {
                DisconnectDevice(ConnectedItem);
            }

            deviceViewModel.IsConnecting = true;
            EnableConnectButtonsForAllDevices(false);
            _bluetoothService.ConnectDeviceAsync(deviceViewModel.Device);
            // Clearing IsOld spares the device from the next timeout sweep in
            // OnScanningForDevicesEnded.
            deviceViewModel.IsOld = false;
        }

        private void EnableConnectButtonsForAllDevices(bool enable)
        {
            foreach (DeviceViewModel deviceViewModel in Devices)
            {
                deviceViewModel.IsConnectButtonEnabled = enable;
            }
        }

        public override void Resumed()
        {
            base.Resumed();
            _bluetoothService.StartScanningForDevicesAsync();
            ShouldScan = true;
        }

        public override void Suspended()
        {
            base.Suspended();
            // ShouldScan is cleared before stopping, so a scan-ended event arriving afterwards
            // does not schedule another scan.
            ShouldScan = false;
            _bluetoothService.StopScanningForDevicesAsync();
        }

        /// <summary>
        /// Checks ConnectedItem first and clears it on a match; otherwise it falls back to
        /// searching the list. Buttons are re-enabled only when the device was mid-connect, because
        /// only ConnectDevice disabled them.
        /// </summary>
        private void OnDeviceDisconnected(IDevice device)
        {
            DeviceViewModel deviceMatch = ConnectedItem;
            if (deviceMatch == null || deviceMatch.Device.Id != device.Id)
            {
                deviceMatch = Devices.SingleOrDefault(d => d.Device.Id == device.Id);
                if (deviceMatch == null)
                {
                    return;
                }
            }
            else
            {
                ConnectedItem = null;
            }
            deviceMatch.IsConnected = false;
            deviceMatch.IsBusy = false;
            if (deviceMatch.IsConnecting)
            {
                EnableConnectButtonsForAllDevices(true);
            }
            deviceMatch.IsConnecting = false;
        }

        /// <summary>
        /// Makes the authenticated device ConnectedItem and puts it at index 0, where the ordering
        /// code treats it as pinned. A device missing from the list is built from the service's
        /// ConnectedDevice.
        /// </summary>
        private void OnDeviceAuthenticated(Guid deviceId)
        {
            ConnectedItem = Devices.SingleOrDefault(d => d.Device.Id == deviceId);
            if (ConnectedItem == null)
            {
                IDevice device = _bluetoothService.ConnectedDevice;
                ConnectedItem = new DeviceViewModel(device, ConnectDevice, DisconnectDevice);
                Devices.Insert(0, ConnectedItem);
            }
            else
            {
                // Devices cannot be empty here, because ConnectedItem was just found in it, so
                // First() is safe.
                bool isConnectedAlreadyOnTop = Devices.First() == ConnectedItem;
                if (Devices.Count > 1 && !isConnectedAlreadyOnTop)
                {
                    Devices.Move(Devices.IndexOf(ConnectedItem), 0);
                }
            }
            ConnectedItem.IsConnected = true;
            ConnectedItem.IsBusy = false;
            ConnectedItem.IsConnecting = false;

            EnableConnectButtonsForAllDevices(true);
            // Admin builds without a stored admin password go to the password view and keep this
            // screen open; otherwise the list closes once connected.
            if (Syrovio.IsAdminApp && !ActiveController.HasAdminPassword)
            {
                DevicePasswordViewModel.Show(this);
                return;
            }
            Close();
        }

        protected override void OnDeviceLost(IDevice device)
        {
            base.OnDeviceLost(device);
            DeviceViewModel deviceToRemove = Devices.FirstOrDefault(d => d.Device.Id == device.Id);

            if (deviceToRemove != null)
            {
                deviceToRemove.IsBusy = false;
                deviceToRemove.IsConnected = false;
                Devices.Remove(deviceToRemove);

                // Clears ConnectedItem so NoDevicesAvailable can become true when the list
                // empties.
                if (deviceToRemove == ConnectedItem)
                {
                    ConnectedItem = null;
                }
            }
            RaisePropertyChanged("NoDevicesAvailable");
            RaisePropertyChanged("Devices");
        }

        /// <summary>
        /// Runs a two-pass sweep on timeout. A device still marked old from the previous timeout
        /// and not connected is removed, and the rest are marked old unless they are blinking or
        /// busy. DeviceDiscovered clears the mark, so a device must miss a whole scan to disappear:
        /// marked at the end of scan 1, removed at the end of scan 2 if it was not seen in between.
        /// </summary>
        private async void OnScanningForDevicesEnded(ScanningForDevicesEndedMessage message)
        {
            RaisePropertyChanged(nameof(IsScanning));
            if (message.IsTriggeredByTimeout)
            {
                // Removals are collected first because removing from Devices inside its own
                // foreach would invalidate the enumerator.
                List<DeviceViewModel> toRemove = new List<DeviceViewModel>();
                foreach (DeviceViewModel deviceViewModel in Devices)
                {
                    if (deviceViewModel.IsOld && !deviceViewModel.IsConnected)
                    {
                        toRemove.Add(deviceViewModel);
                    }
                    else if (!(deviceViewModel.IsBlinking || deviceViewModel.IsBusy))
                    {
                        deviceViewModel.IsOld = true;
                    }
                }
                foreach (DeviceViewModel deviceViewModel in toRemove)
                {
                    Devices.Remove(deviceViewModel);
                }
                RaisePropertyChanged(nameof(NoDevicesAvailable));
                if (ShouldScan)
                {
                    ConnectedItem?.UpdateSignalAsync();
                }
            }
            if (!ShouldScan)
            {
                return;
            }
            await Task.Delay(ScanningPeriod);
            // Checked again after the delay because Suspended or Close may have run while waiting.
            if (ShouldScan)
            {
                await _bluetoothService.StartScanningForDevicesAsync();
            }
        }

        private void OnDeviceDiscovered(DeviceDiscoveredMessage message)
        {
            DeviceDiscovered(message.Device, message.DeviceType);
        }

        private void DeviceDiscovered(IDevice device, EsmxType deviceType)
        {
            DeviceViewModel itemMatch = Devices.SingleOrDefault(d => d.Device.Id == device.Id);

            if (itemMatch == null)
            {
                AddOrUpdateDevicePositionOnList(new DeviceViewModel(device, ConnectDevice, DisconnectDevice));
                RaisePropertyChanged("NoDevicesAvailable");
            }
            else
            {
                // The delta is taken before Device is replaced, since afterwards both sides would
                // hold the same Rssi. For example, -60 to -61 gives delta 1, which is not above
                // the threshold, so the device keeps its position.
                int delta = Math.Abs(itemMatch.Device.Rssi - device.Rssi);

                itemMatch.Device = device;
                itemMatch.IsOld = false;
                if (delta > IgnoredDeltaSignal)
                {
                    AddOrUpdateDevicePositionOnList(itemMatch);
                }
            }
        }

        /// <summary>
        /// Starts at the device's current index, or at Count for a new one. It moves up while the
        /// device is stronger than the one above by at least 1, then down while the one below is
        /// stronger by at least 1. Example: raws [-40 connected, -60, -70] with a new -55 give i=3,
        /// then 2, then stop at 1, so the list becomes [-40, -55, -60, -70].
        /// </summary>
        private void AddOrUpdateDevicePositionOnList(DeviceViewModel deviceViewModel)
        {
            int index = Devices.IndexOf(deviceViewModel);
            int i;
            int ignoredCount = 0;
            // A connected first entry is excluded from the upward search, so nothing is ever
            // placed above it.
            if (Devices.Count > 0 && Devices[0].IsConnected)
            {
                ignoredCount = 1;
            }

            i = index < 0 ? Devices.Count : index;

            for (; i > ignoredCount; i--)
            {
                if (deviceViewModel.RawSignalStrength - Devices[i - 1].RawSignalStrength < IgnoredDeltaSignal)
                {
                    break;
                }
            }

            for (; i + 1 < Devices.Count; i++)
            {
                if (Devices[i + 1].RawSignalStrength - deviceViewModel.RawSignalStrength < IgnoredDeltaSignal)
                {
                    break;
                }
            }
            if (index > -1)
            {
                if (index != i)
                {
                    // Move removes at index and inserts at i, so a downward target lands after the
                    // items that shifted up.
                    Devices.Move(index, i);
                }
            }
            else
            {
                Devices.Insert(i, deviceViewModel);
            }
            // A count of one right after an insert means the list has just stopped being empty.
            if (Devices.Count == 1)
            {
                RaisePropertyChanged(nameof(NoDevicesAvailable));
            }
        }

        private void OnScanningForDevicesStarted()
        {
            RaisePropertyChanged(nameof(IsScanning));
        }

        protected override void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            // Runs on every state change, so the connected entry picks up the device name once
            // CurrentDeviceInfo provides it.
            TryUpdateConnectedItemName();

            switch (CurrentDeviceState)
            {
                case ControllerState.Online:
                    OnDeviceAuthenticated(controller.Id);
                    break;
            }
        }

        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                // An empty name leaves the existing name in place.
                string name = CurrentDeviceInfo.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    ConnectedItem.Name = name;
                }
            }
        }

        public override void Close()
        {
            // Clearing ShouldScan before stopping prevents the pending delay in
            // OnScanningForDevicesEnded from restarting a scan after closing.
            ShouldScan = false;
            _bluetoothService.StopScanningForDevicesAsync();
            base.Close();
        }
    }
}
