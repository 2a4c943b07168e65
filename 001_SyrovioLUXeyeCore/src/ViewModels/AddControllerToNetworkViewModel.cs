/*
 * Drives a screen that lists nearby Bluetooth controllers while scanning repeatedly, with an admin
 * password prompt that gates selection and a countdown that closes the screen. Start subscribes to
 * the discovery and scan start and end events and seeds the list from the service's known devices;
 * Resumed starts the first scan and the countdown. Each discovered device is added once by id, and
 * each scan end caused by a timeout ages and prunes the list, then waits ScanningPeriod and scans
 * again while ShouldScan stays true. Close clears ShouldScan and stops scanning, which ends that
 * rescan loop.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Messages.Bluetooth;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class AddControllerToNetworkViewModel : ConnectionBaseViewModel
    {
        private readonly IBluetoothService _bleService;
        private readonly IUserDialogs _userDialogs;
        public AddControllerToNetworkViewModel(IBluetoothService bleService, IUserDialogs userDialogs)
        {
            Title = AppResources.SelectController;
            this._bleService = bleService;
            this._userDialogs = userDialogs;

            // Milliseconds to wait between the end of one scan and the start of the next; see
            // OnScanningForDevicesEnded.
            ScanningPeriod = 5000;

            Devices = new ObservableCollection<DeviceViewModel>();
        }

        public int ScanningPeriod { get; set; }

        public DeviceViewModel ConnectedItem { get; set; }
        /// <summary>
        /// Cleared by Close; OnScanningForDevicesEnded checks it both before and after its delay so
        /// no new scan starts once the screen is closing.
        /// </summary>
        public bool ShouldScan { get; set; }

        /// <summary>
        /// Read straight from the service, so the view only learns of changes through the
        /// PropertyChanged raised in the scan start and end handlers.
        /// </summary>
        public bool IsScanning => _bleService.IsScanning;

        private ObservableCollection<DeviceViewModel> _devices;
        public ObservableCollection<DeviceViewModel> Devices
        {
            get => _devices;
            set
            {
                _devices = value;
                RaisePropertyChanged();
            }
        }

        private DeviceViewModel _selectedDevice;
        public DeviceViewModel SelectedDevice
        {
            get => _selectedDevice;
            // Moves the IsSelected flag from the previous device to the new one, so only the
            // device held here carries it from this setter; setting null clears it.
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

        private string _countDown;
        /// <summary>
        /// Has no setter; CountDownTicker writes the field and raises the change itself.
        /// </summary>
        public string CountDown
        {
            get => _countDown;
        }

        /// <summary>
        /// Set true only after a matching password in CheckForDevicePassword, and false when its
        /// prompt is cancelled.
        /// </summary>
        public bool IsSelectionAllowed { get; set; }

        public override void Start()
        {
            base.Start();
            EventAggregator.Subscribe<DeviceDiscoveredEvent, DeviceDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<ScanningForDevicesEndedEvent, ScanningForDevicesEndedMessage>(OnScanningForDevicesEnded);
            EventAggregator.Subscribe<ScanningForDevicesStartedEvent>(OnScanningForDevicesStarted);

            if (ActiveController != null)
            {
                ConnectedItem = new DeviceViewModel(ActiveController.BleDevice, ConnectDevice, DisconnectDevice);
                TryUpdateConnectedItemName();
            }

            // Known devices are offered only when a connected item exists, the device has a
            // different id and its type is recognised; with no active controller none are added
            // here.
            foreach (var device in _bleService.GetKnownDevices())
            {
                var deviceType = device.GetDeviceType();
                if (deviceType != EsmxType.Unknown && ConnectedItem != null && ConnectedItem.Device.Id != device.Id)
                    DeviceDiscovered(device, deviceType);
            }
        }

        public override void Resumed()
        {
            base.Resumed();
            _bleService.StartScanningForDevicesAsync();
            ShouldScan = true;

            // Each resume starts both a new scan and a new countdown.
            StartCountDown();
        }

        public override void Close()
        {
            ShouldScan = false;
            _bleService.StopScanningForDevicesAsync();

            base.Close();
        }

        private ICommand _checkForDevicePasswordCommand;
        public ICommand CheckForDevicePasswordCommand
        {
            get => _checkForDevicePasswordCommand ?? (_checkForDevicePasswordCommand = new Command(CheckForDevicePassword));
        }

        /// <summary>
        /// Needs SelectedDevice set, since the title reads it. Prompts until the typed text equals
        /// the expected password or the user cancels; the first prompt is titled with the device
        /// name (DisplayName when the item's Name is empty) and later ones with the wrong-password
        /// text.
        /// </summary>
        private async void CheckForDevicePassword()
        {
            bool isPasswordCorrect = false;
            bool firstTry = true;

            var selectedDevicePwd = "1234";

            while (!isPasswordCorrect)
            {
                var title = !firstTry ? AppResources.WrongPasword : (string.IsNullOrEmpty(SelectedDevice.Name) ? SelectedDevice.Device.DisplayName() : SelectedDevice.Device.Name);
                var result = await _userDialogs.PromptAsync(title, AppResources.DeviceAdminPassword, AppResources.Ok, AppResources.Cancel, AppResources.DeviceAdminPasswordPlaceHolder, InputType.Password);
                if (!result.Ok)
                {
                    IsSelectionAllowed = false;
                    RaisePropertyChanged(nameof(IsSelectionAllowed));
                    return;
                }

                isPasswordCorrect = selectedDevicePwd.Equals(result.Text);
                firstTry = false;
            }

            IsSelectionAllowed = true;
            RaisePropertyChanged(nameof(IsSelectionAllowed));
        }

        private void DeviceDiscovered(Plugin.BLE.Abstractions.Contracts.IDevice device, EsmxType deviceType)
        {
            // Matches on Id so a device reported again by a later scan, or already added from the
            // known list, is not added twice.
            if (Devices.SingleOrDefault(d => d.Device?.Id == device.Id) == null)
            {
                AddDeviceToList(new DeviceViewModel(device, ConnectDevice, DisconnectDevice));
            }
        }

        private void OnDeviceDiscovered(DeviceDiscoveredMessage message)
        {
            DeviceDiscovered(message.Device, message.DeviceType);
        }

        private void DisconnectDevice(DeviceViewModel deviceViewModel)
        {

        }

        private void ConnectDevice(DeviceViewModel deviceViewModel)
        {

        }

        private void OnScanningForDevicesStarted()
        {
            RaisePropertyChanged(nameof(IsScanning));
        }

        private async void OnScanningForDevicesEnded(ScanningForDevicesEndedMessage message)
        {
            RaisePropertyChanged(nameof(IsScanning));

            // Aging takes two timeouts: the first marks each device that is neither blinking nor
            // busy as old, and the next removes it if it is still old and not connected. For
            // example, a device is marked at the first timeout and removed at the second unless it
            // is connected by then.
            if (message.IsTriggeredByTimeout)
            {
                // Removals are collected first because changing Devices while enumerating it would
                // throw.
                var devicesToRemove = new List<DeviceViewModel>();
                foreach (var device in Devices)
                {
                    if (device.IsOld && !device.IsConnected)
                    {
                        devicesToRemove.Add(device);
                    }
                    else
                    {
                        if (!device.IsBlinking && !device.IsBusy)
                        {
                            device.IsOld = true;
                        }
                    }
                }

                foreach (var item in devicesToRemove)
                {
                    Devices.Remove(item);
                    RaisePropertyChanged(() => HasDevices);
                }
            }

            if (!ShouldScan)
                return;

            // With the default 5000, the next scan starts five seconds after this one ends;
            // ShouldScan is read again because Close may run during the wait.
            await Task.Delay(ScanningPeriod);
            if (ShouldScan)
            {
                await _bleService.StartScanningForDevicesAsync();
            }
        }

        public bool HasDevices => Devices?.Count > 0;

        private void AddDeviceToList(DeviceViewModel deviceViewModel)
        {
            var deviceIndex = Devices.IndexOf(deviceViewModel);
            // If Devices already holds an item equal to this one, the new item goes in at that
            // index; otherwise it is appended at the end.
            var index = deviceIndex < 0 ? Devices.Count : deviceIndex;

            Devices.Insert(index, deviceViewModel);
            RaisePropertyChanged(() => HasDevices);
        }


        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                // CurrentDeviceInfo comes from the base class; an empty name keeps the item's
                // existing name.
                var name = CurrentDeviceInfo.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    ConnectedItem.Name = name;
                }
            }
        }


        /// <summary>
        /// Hands CountDown a span built from the ticks of the time three minutes from now, with
        /// CountDownTicker called per tick and CountDownElapsed, which closes the screen, at the
        /// end.
        /// </summary>
        private async void StartCountDown()
        {
            DateTime now = DateTime.Now;
            now = now.AddMinutes(3);
            await new CountDown(TimeSpan.FromTicks(now.Ticks), CountDownTicker, CountDownElapsed).Start();
        }

        private void CountDownElapsed()
        {
            Close();
        }

        private void CountDownTicker(TimeSpan restTime)
        {
            // Formats the remaining time as two-digit minutes and seconds, so 2 minutes 5 seconds
            // gives 02:05; any hours are dropped.
            _countDown = String.Format("{0:00}:{1:00}", restTime.Minutes, restTime.Seconds);
            RaisePropertyChanged(nameof(CountDown));
        }
    }
}
