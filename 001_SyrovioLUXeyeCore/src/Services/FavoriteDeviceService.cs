/*
 * Remembers the last Bluetooth controller that came online as a favorite, keeps or forgets it as
 * connections drop, and offers to reconnect after the app resumes. The constructor subscribes to
 * app suspend and resume messages and to controller-state and disconnect events. The handlers
 * share the cached controller state and the IsDisconnectedForSuspend flag. When the app goes
 * offline the device is disconnected and the flag is set, so the disconnect that follows keeps the
 * favorite. On resume, if the flag is still set and the controller is offline, a modal search
 * screen is shown. The favorite id is kept in settings as a string.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewPresenter;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Settings.Abstractions;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Services
{
    public class FavoriteDeviceService : IFavoriteDeviceService
    {
        private readonly IImprovedFirmwareUpdateService _improvedFirmwareUpdateService;
        private readonly IBluetoothService _bluetoothService;
        private readonly ISettings _settingsService;
        /// <summary>
        /// Last state reported by ControllerStateChangedEvent; OnAppResumed reads it to decide
        /// whether a reconnect screen is needed.
        /// </summary>
        private ControllerState _currentDeviceState;

        /// <summary>
        /// Contructor.
        /// </summary>
        public FavoriteDeviceService(ISettings settingsService,
            IEventAggregator eventAggregator,
            IBluetoothService bluetoothService,
            IImprovedFirmwareUpdateService improvedFirmwareUpdateService)
        {
            _settingsService = settingsService;
            _bluetoothService = bluetoothService;
            _improvedFirmwareUpdateService = improvedFirmwareUpdateService;

            //Register for Application Suspend/Resume Events
            MessagingCenter.Subscribe<SyrovioFormsApp>(this, "AppResumedMessage", OnAppResumed);
            MessagingCenter.Subscribe<SyrovioFormsApp>(this, "AppGoOfflineMessage", OnAppGoOffline);

            // State changes save the favorite, and disconnect events may clear it. Both handlers
            // depend on IsDisconnectedForSuspend, which only the suspend handler sets to true.
            eventAggregator.GetEvent<ControllerStateChangedEvent>().Subscribe(OnDeviceStateChanged);
            eventAggregator.GetEvent<DeviceDisconnectedEvent>().Subscribe(OnDeviceDisconnected);
        }

        /// <summary>
        /// Indicates whether the device has been disconnected for suspend.
        /// </summary>
        public bool IsDisconnectedForSuspend { get; private set; }

        private void OnDeviceDisconnected(IDevice device)
        {
            //Reset favorite device id
            if (IsDisconnectedForSuspend) return;
            // A disconnect not caused by suspending forgets the favorite, but only when the
            // dropped device is the favorite one. A disconnect of any other device leaves it
            // stored.
            var deviceId = GetFavoriteDeviceId();
            if (deviceId.HasValue && deviceId.Value.Equals(device.Id))
                ClearFavoriteDeviceId();
        }

        private void OnDeviceStateChanged(ILuxEyeController controller)
        {
            //Cache State 
            _currentDeviceState = controller.State;

            // Only Online saves the favorite and clears the suspend flag; other states are just
            // cached. The saved id comes from the Bluetooth service's connected device, not from
            // the controller object.
            if (_currentDeviceState == ControllerState.Online)
            {
                //Reset Disconnect Flag as the device is connected
                IsDisconnectedForSuspend = false;
                //Save reference to favorite device
                SaveFavoriteDeviceId(_bluetoothService.ConnectedDevice.Id);
            }
        }

        /// <summary>
        /// Gets the favorite device id.
        /// </summary>
        /// <returns>
        /// The device identifier or null.
        /// </returns>
        public Guid? GetFavoriteDeviceId()
        {
            // A missing or empty setting gives null. Otherwise the stored string is parsed back
            // into a Guid, the form that SaveFavoriteDeviceId writes with ToString.
            var id = _settingsService.GetValueOrDefault<string>("FavoriteDeviceId", null);
            if (!string.IsNullOrEmpty(id))
                return Guid.Parse(id);

            return null;
        }

        /// <summary>
        /// Saves the favorite device id.
        /// </summary>
        /// <param name="favoriteDeviceId">The favorite device identifier.</param>
        public void SaveFavoriteDeviceId(Guid favoriteDeviceId)
        {
            // Overwrites any earlier value under the same key, so only one device is remembered at
            // a time.
            _settingsService.AddOrUpdateValue<string>("FavoriteDeviceId", favoriteDeviceId.ToString());
        }


        /// <summary>
        /// Clears the favorite device id.
        /// </summary>
        public void ClearFavoriteDeviceId()
        {
            // After this, GetFavoriteDeviceId returns null until a device comes online again.
            _settingsService.Remove("FavoriteDeviceId");
        }

        /// <summary>
        /// Handler for OnAppGoOffline Event
        /// </summary>
        private void OnAppGoOffline(SyrovioFormsApp app)
        {
            //Disconnect from device when application suspends to save battery life.
            if (_bluetoothService.IsConnected && !_improvedFirmwareUpdateService.IsUpdating)
            {
                // The flag is set before the disconnect call, so OnDeviceDisconnected sees it and
                // keeps the favorite, and OnAppResumed knows a reconnect is wanted. While a
                // firmware update runs, this whole step is skipped and the link stays up.
                IsDisconnectedForSuspend = true;
                _bluetoothService.DisconnectDeviceAsync(_bluetoothService.ConnectedDevice);
            }
        }

        /// <summary>
        /// Handler for OnAppResumed Event.
        /// </summary>
        private async void OnAppResumed(SyrovioFormsApp app)
        {
            try
            {
                var favoriteDeviceId = GetFavoriteDeviceId();

                // All three conditions must hold: the app itself dropped the link, a favorite is
                // stored, and the last reported state is Offline. Otherwise resuming does nothing.
                if (IsDisconnectedForSuspend &&
                    favoriteDeviceId != null &&
                    _currentDeviceState == ControllerState.Offline)
                {
                    await Task.Delay(500);

                    // The search screen's message is handed over through the shared DataContainer
                    // before the request is built. The request's presentation bundle asks the
                    // presenter for modal display.
                    DataContainer.OnConnectionMessage = AppResources.WaitingToReconnect;
                    var request = new MvvmCross.Core.ViewModels.MvxViewModelRequest(
                        typeof(SearchingDeviceViewModel),
                        new MvvmCross.Core.ViewModels.MvxBundle(),
                        new MvvmCross.Core.ViewModels.MvxBundle(
                            new System.Collections.Generic.Dictionary<string, string> {
                                { "RequestType", RequestType.Modal.ToString() } }
                        ),
                        MvvmCross.Core.ViewModels.MvxRequestedBy.Unknown
                    );
                    Mvx.Resolve<MasterDetailViewPresenter>().Show(request);
                }
            }
            catch (Exception e)
            {
                // The handler is async void, so an exception here is caught, traced and reported
                // instead of reaching the caller.
                Mvx.Trace(e.Message);
                Track.TrackError(e, this.GetType().Name, "OnAppResumed");
            }
        }



    }
}
