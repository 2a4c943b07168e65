/*
 * Keeps the set of BLE-connected LUXeye controllers and picks the active one, reacting to connect,
 * disconnect and loss events from the event aggregator. On connect, a controller is built from
 * stored device info (matched by serial number) or from scratch, added to the set, and
 * authenticated in the background. Authentication reads the device's user or admin password
 * parameter and compares it with the stored password, prompting the user when they differ. Once
 * authenticated, the controller becomes active, its device info is persisted, notifications start,
 * and a state-changed event is published. Demo mode swaps in a mock device and suppresses all
 * persistence of device info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Prism.Events;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Services
{
    public class LuxEyeControllerManager : ILuxEyeControllerManager
    {
        /// <summary>
        /// Delay in milliseconds, awaited before reading the password and again before publishing
        /// the online state.
        /// </summary>
        public static int DelayBeforeAuthenticationAndOnline = 100;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        private readonly IEventAggregator _eventAggregator;
        private readonly IBluetoothService _bluetoothService;
        private readonly IPasswordDataStore _passwordDataStore;
        private readonly IKnownDeviceDataStore _knownDeviceDataStore;
        private ILuxEyeController _activeController;

        /// <summary>
        /// Set only by the ActiveController setter when a mock device becomes active, and cleared
        /// by DisableDemoMode.
        /// </summary>
        private bool IsDemoModeEnabled { get; set; }

        public ILuxEyeController ActiveController
        {
            get { return _activeController; }
            private set
            {
                if (_activeController == value) return;

                // Built before the field changes, so the message carries both the new and the
                // previous controller.
                var deviceChangedMessage = new ActiveDeviceChangedMessage(value, _activeController);

                if (_activeController?.BleDevice is DeviceMock)
                {
                    // The field still holds the old controller here, so DisableDemoMode stops the
                    // old mock's notifications. Switching from one mock to another clears the flag
                    // and then sets it again just below.
                    DisableDemoMode();
                }

                if (value?.BleDevice is DeviceMock)
                {
                    IsDemoModeEnabled = true;
                }

                _activeController = value;
                if (value != null)
                    Debug.WriteLine(string.Format("Device changed to {0} of type {1}", value.Name, value.Type));
                // Published even when the new value is null.
                _eventAggregator.GetEvent<ActiveControllerChangedEvent>().Publish(deviceChangedMessage);
            }
        }

        public ICollection<ILuxEyeController> ConnectedControllers { get; }

        public LuxEyeControllerManager(IUserDialogs userDialogs, IBluetoothService bleService, IPasswordDataStore passwordDataStore, IKnownDeviceDataStore knownDeviceDataStore, IEventAggregator eventAggregator)
        {
            _userDialogs = userDialogs;
            _eventAggregator = eventAggregator;
            _bluetoothService = bleService;
            _passwordDataStore = passwordDataStore;
            _knownDeviceDataStore = knownDeviceDataStore;

            // Membership here is what SetActiveController, DisconnectControllerAsync and
            // OnAuthenticationComplete check. Entries are removed only in
            // HandleConnectionInterrupted.
            ConnectedControllers = new HashSet<ILuxEyeController>();

            _eventAggregator.GetEvent<DeviceDisconnectedEvent>().Subscribe(OnDeviceDisconnected);
            _eventAggregator.GetEvent<DeviceConnectedEvent>().Subscribe(OnDeviceConnected);
            _eventAggregator.GetEvent<DeviceLostEvent>().Subscribe(OnDeviceLost);
        }

        /// <summary>
        /// Every write of device info to the known-device store goes through here, so demo devices
        /// never reach storage.
        /// </summary>
        private async Task UpdateDeviceInfoInDataStoreAsync(DeviceInfo deviceInfo)
        {
            if (IsDemoModeEnabled)
                return;

            await _knownDeviceDataStore.SaveOrUpdateAsync(deviceInfo);
        }

        public void SetActiveController(ILuxEyeController controller)
        {
            if (controller == null)
                throw new ArgumentNullException(nameof(controller));

            if (!ConnectedControllers.Contains(controller))
                throw new InvalidOperationException($"'{controller.Name}' is not present in the ConnectedControllers list.");

            ActiveController = controller;
        }

        /// <summary>
        /// Only starts the connection; controller creation and authentication happen in
        /// OnDeviceConnected when the connected event arrives.
        /// </summary>
        public Task ConnectAsync(IDevice bleDevice)
        {
            if (bleDevice == null)
                throw new ArgumentNullException(nameof(bleDevice));

            return _bluetoothService.ConnectDeviceAsync(bleDevice);
        }

        public async Task DisconnectControllerAsync(ILuxEyeController controller)
        {
            if (controller == null)
                throw new ArgumentNullException(nameof(controller));

            // Controllers that are not in the set, such as the demo controller, are ignored
            // without error.
            if (!ConnectedControllers.Contains(controller))
                return;

            await _bluetoothService.DisconnectDeviceAsync(controller.BleDevice);
        }

        private void OnDeviceLost(IDevice bleDevice)
        {
            HandleConnectionInterrupted(bleDevice, isConnectionLost: true);
        }

        private void OnDeviceDisconnected(IDevice bleDevice)
        {
            HandleConnectionInterrupted(bleDevice, isConnectionLost: false);
        }

        /// <summary>
        /// Lost and plain disconnects share this cleanup. The only difference is the AutoConnect
        /// value, and only a lost connection is written to storage. For a plain disconnect,
        /// AutoConnect = false is set on the in-memory info only.
        /// </summary>
        private async void HandleConnectionInterrupted(IDevice bleDevice, bool isConnectionLost)
        {
            if (bleDevice == null)
                throw new ArgumentNullException(nameof(bleDevice));

            var connectedController =
                ConnectedControllers.FirstOrDefault(controller => controller.Id.Equals(bleDevice.Id));

            // exit, if not present in the ConnectedControllers list
            if (connectedController == null)
                return;

            // A failure while persisting is logged and swallowed, so the cleanup below always runs
            // for a known controller.
            try
            {
                // only store if connection is interrupted after initial connect (and is authenticated)
                if (connectedController.IsAuthenticated)
                {
                    var deviceInfo = connectedController.DeviceInfo;
                    deviceInfo.LastAccess = DateTime.Now;
                    deviceInfo.AutoConnect = isConnectionLost;

                    // persist, if connection was lost unexpectedly
                    if (isConnectionLost)
                    {
                        await UpdateDeviceInfoInDataStoreAsync(deviceInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackError(ex, GetType().Name, nameof(HandleConnectionInterrupted));
                // this exception is not critical, so continue...
            }

            // Cleanup order: mark the controller unauthenticated, stop notifications, publish the
            // state change with the controller still in the set, then remove it.
            connectedController.IsAuthenticated = false;

            connectedController.StopNotifications(false);

            _eventAggregator.GetEvent<ControllerStateChangedEvent>().Publish(connectedController);

            ConnectedControllers.Remove(connectedController);
        }

        private async void OnDeviceConnected(IDevice device)
        {
            // Stored device info is keyed by serial number, because the BLE device Id can differ
            // between connections.
            var serialNumber = await _bluetoothService.GetDeviceSerialNumberAsync(device);

            // try to fetch existing device info from DB
            var knownDeviceInfo = await _knownDeviceDataStore.LoadDeviceBySerialNumberAsync(serialNumber);

            // if available, we need to update the Guid Id
            if (knownDeviceInfo != null && knownDeviceInfo.Id != device.Id)
            {
                // fix, until Xamarin.Forms update caused error below is solved...
                // https://bugzilla.xamarin.com/show_bug.cgi?id=38740
                await _knownDeviceDataStore.RemoveAsync(knownDeviceInfo);
                // The record is removed and saved again under the new device Id. In demo mode the
                // removal still happens, but the save is skipped by
                // UpdateDeviceInfoInDataStoreAsync.
                knownDeviceInfo.Id = device.Id;
                await UpdateDeviceInfoInDataStoreAsync(knownDeviceInfo);
                // fix end
            }

            // new LUXeye device found, which can be already known, so check for device info
            var controller = knownDeviceInfo != null
                ? new LuxEyeController(knownDeviceInfo, device)
                : new LuxEyeController(device);
            // if not, the conficuration data is created in the model of the device

            ConnectedControllers.Add(controller);

            // device is connected, but it still has to be initialized first before being usable
            // read and check password (and update connected controllers' state in the end)
            #pragma warning disable 4014 // Don't await, authentication runs on its own.
            AuthenticateControllerAsync(controller);
            #pragma warning restore 4014
        }

        /// <summary>
        /// The controller is already in ConnectedControllers when this runs. Every failure path
        /// disconnects it; success ends in OnAuthenticationComplete.
        /// </summary>
        private async Task AuthenticateControllerAsync(ILuxEyeController controller)
        {
            string passwordPropertyValue;

            try
            {
                await Task.Delay(DelayBeforeAuthenticationAndOnline);

                // The admin app reads the admin password parameter and the user app reads the user
                // password parameter. The same choice governs the stored password and the prompt
                // texts below.
                passwordPropertyValue = await (Syrovio.IsAdminApp
                    ? controller.DeviceInfo.AdminPasswordParam
                    : controller.DeviceInfo.UserPasswordParam).GetAsync();

                // An admin-app device with no admin password is refused, after a disconnect and an
                // alert, once its OperationTimerPower reading is above 120. At 120 or below it
                // continues as password-less.
                if (Syrovio.IsAdminApp && string.IsNullOrEmpty(passwordPropertyValue))
                {
                    var operatingHours = await controller.LiveData.OperationTimerPower.GetAsync();
                    if (operatingHours > 120)
                    {
                        await DisconnectControllerAsync(controller);
                        await _userDialogs.AlertAsync(AppResources.TimeExpired, AppResources.TimeExpiredTitle);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(AuthenticateControllerAsync));
                // If the disconnect itself fails, that failure is logged and the original read
                // exception is rethrown.
                try
                {
                    await DisconnectControllerAsync(controller);
                }
                catch (Exception ex2)
                {
                    Track.TrackError(ex, GetType().Name, ex2.Message);
                    throw;
                }

                _userDialogs.Toast(AppResources.FailedToReadPassword);
                return;
            }

            if (!string.IsNullOrEmpty(passwordPropertyValue))
            {
                try
                {
                    var password = Syrovio.IsAdminApp
                        ? await _passwordDataStore.GetAdminPasswordAsync(controller.Id)
                        : await _passwordDataStore.GetUserPasswordAsync(controller.Id);

                    // Ordinal, case-sensitive comparison; a missing stored password never matches
                    // a non-empty device value.
                    if (passwordPropertyValue.Equals(password))
                    {
                        OnAuthenticationComplete(controller);
                        return;
                    }

                    // update device name if new or changed
                    var deviceType = DeviceUtils.GetDeviceType(controller.BleDevice);
                    if (deviceType == EsmxType.Unknown || DeviceUtils.DisplayName(controller.BleDevice) != controller.Name)
                        await controller.UpdateDeviceInfoNameAsync();

                    // The device is disconnected before the prompt, so it does not stay connected
                    // while the user types.
                    await DisconnectControllerAsync(controller);

                    var enteredPassword = string.Empty;
                    var stop = false;
                    var firstTry = true;
                    // Repeats until the typed text equals the value read from the device. The
                    // first prompt shows the controller name and later prompts show the
                    // wrong-password text. Cancel publishes an authentication-cancelled event and
                    // exits.
                    while (!stop)
                    {
                        string message = !firstTry
                            ? AppResources.WrongPasword
                            : controller.Name;

                        var result = await _userDialogs.PromptAsync(message,
                            Syrovio.IsAdminApp ? AppResources.DeviceAdminPassword : AppResources.UserPassword,
                            okText: AppResources.Ok, cancelText: AppResources.Cancel,
                            placeholder: Syrovio.IsAdminApp ? AppResources.DeviceAdminPasswordPlaceHolder : AppResources.DeviceUserPasswordPlaceHolder, 
                            inputType: InputType.Password);

                        if (!result.Ok)
                        {
                            _eventAggregator.GetEvent<DeviceAuthenticationCancelledEvent>()
                                .Publish(controller.BleDevice);
                            return;
                        }

                        stop = passwordPropertyValue.Equals(result.Text);
                        enteredPassword = result.Text;
                        firstTry = false;
                    }

                    await UpdateDeviceInfoInDataStoreAsync(controller.DeviceInfo);

                    // With the entered password stored, the next authentication pass for this
                    // device compares equal and completes directly.
                    await UpdatePasswordAsync(controller.Id, enteredPassword);

                    await ConnectAsync(controller.BleDevice).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, GetType().Name, nameof(AuthenticateControllerAsync));
                    await DisconnectControllerAsync(controller);
                    _userDialogs.Toast(AppResources.FailedToReadPassword);
                }
            }
            else
            {
                // write device info to storage (don't update name / store has passwords masked too)
                try
                {
                    // A password-less device gets an empty stored password; a failure to store it
                    // is logged and does not block completion.
                    await UpdatePasswordAsync(controller.Id, string.Empty);
                }
                catch (Exception ex)
                {
                    Track.TrackError(ex, GetType().Name, nameof(UpdatePasswordAsync));
                }

                OnAuthenticationComplete(controller);
            }
        }

        private Task UpdatePasswordAsync(Guid deviceId, string password)
        {
            return (Syrovio.IsAdminApp)
                ? _passwordDataStore.SaveAdminPasswordAsync(deviceId, password)
                : _passwordDataStore.SaveUserPasswordAsync(deviceId, password);
        }

        /// <summary>
        /// Steps run in order, and any failure is only logged. Earlier steps stay applied: a
        /// controller already marked authenticated and active remains so even if notifications
        /// never start.
        /// </summary>
        private async void OnAuthenticationComplete(ILuxEyeController controller)
        {
            try
            {
                if (!ConnectedControllers.Contains(controller))
                    throw new InvalidOperationException(
                        $"Cannot execute {nameof(OnAuthenticationComplete)}() for the controller with ID [{controller.Id}] because it is not present in the {nameof(ConnectedControllers)} list.");

                controller.IsAuthenticated = true;

                // Goes through the property setter, so ActiveControllerChangedEvent fires here,
                // before device info is refreshed.
                ActiveController = controller;

                var knownDeviceInfo = await _knownDeviceDataStore.LoadDeviceBySerialNumberAsync(controller.SerialNumber);
                // update device info (in-place), so IDs are up to date when storing
                if (knownDeviceInfo != null)
                    controller.SetDeviceInfo(knownDeviceInfo);

                var currentInfo = controller.DeviceInfo;
                // update access & auto-connect flag
                currentInfo.AutoConnect = true;
                currentInfo.LastAccess = DateTime.Now;

                await controller.UpdateDeviceInfoAsync();

                // write device info to storage
                await UpdateDeviceInfoInDataStoreAsync(currentInfo);

                // check PIR state and reset before exiting
                var pirTestMode = await controller.LiveData.PirTestMode.GetAsync();
                // A PIR test left running from the app is stopped before notifications start.
                if (pirTestMode == PirTestModeState.TestModeFromApp)
                    await controller.StopPirTestAsync();

                await controller.StartNotificationsAsync();

                await Task.Delay(DelayBeforeAuthenticationAndOnline);

                _eventAggregator.GetEvent<ControllerStateChangedEvent>().Publish(controller);

            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(OnAuthenticationComplete));
            }
        }

        /// <summary>
        /// Any failure, including an unsupported controller type, is caught and logged, leaving the
        /// active controller unchanged.
        /// </summary>
        public async void EnableDemoMode(EsmxType controllerType)
        {
            try
            {
                // disconnect current device
                if (!IsDemoModeEnabled)
                {
                    if (ActiveController?.State == ControllerState.Online)
                        await DisconnectControllerAsync(ActiveController);
                }

                // Each call creates a factory-new mock with a fresh network Id and sorting index
                // 0; only Switch and Dali types are supported.
                const int deviceSortingIndex = 0;
                var networkId = Guid.NewGuid();

                var deviceState = DeviceMock.DeviceInfoStates.IsFactoryNew;

                IDevice bleDemoDevice;
                switch (controllerType)
                {
                    case EsmxType.Switch:
                        bleDemoDevice = new EsmsDeviceMock(deviceState, AppResources.ESMSNameShort,
                            networkId, deviceSortingIndex);
                        break;
                    case EsmxType.Dali:
                        bleDemoDevice = new EsmdDeviceMock(deviceState, AppResources.ESMDNameShort,
                            networkId, deviceSortingIndex);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType,
                            "Invalid LUXeye Controller type");
                }

                // The setter sets the demo flag. The mock is never added to ConnectedControllers,
                // so the connection-event handlers never touch it.
                ActiveController = new LuxEyeController(bleDemoDevice);

                await ActiveController.StartNotificationsAsync(true);

                _eventAggregator.GetEvent<ControllerStateChangedEvent>().Publish(ActiveController);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(EnableDemoMode));
            }
        }

        /// <summary>
        /// Called only from the ActiveController setter, before the field changes, so
        /// ActiveController here is still the outgoing mock.
        /// </summary>
        private void DisableDemoMode()
        {
            if (!IsDemoModeEnabled)
                return;

            ActiveController?.StopNotifications(true);

            IsDemoModeEnabled = false;
        }
    }
}
