/*
 * Drives the screen shown while the app tries to reconnect to the user's favourite Bluetooth
 * device. Each Resumed reloads the favourite. If nothing is connected and the favourite allows
 * auto-connect, it starts a connection attempt; otherwise it calls Cancel at once. Subscriptions
 * made in Start drive the rest. A controller going online or a cancelled authentication ends the
 * search, and a lost device triggers another attempt after a short delay. Cancel stops any pending
 * attempt and then invokes the opener's OnClose callback. A demo-mode path opens a modal type
 * picker and enables demo mode when that picker closes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewPresenter;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    [ViewModelPresentation(ViewModelPresentationType.AllowSingleInstanceOnTop)]
    public class SearchingDeviceViewModel : BaseViewModel
    {
        /// <summary>
        /// Set in Start from ClassParameter. It stays null when the opener passed another type, and
        /// then Cancel skips the OnClose callback.
        /// </summary>
        private Parameter _parameter;

        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownDeviceDataStore _knownDeviceDataStore;
        private readonly ILuxEyeControllerManager _controllerManager;
        private readonly IFavoriteDeviceService _favoriteDeviceService;

        private bool _isVisible;
        private DeviceInfo _favoriteDevice;
        private ICommand _goInDemoModeCommand;
        private ICommand _stopSearchingCommand;
        private ICommand _selectAnotherDeviceCommand;
        private SelectEsmxTypeViewModel.Parameter _selectEsmxTypeViewModelParameters;
        /// <summary>
        /// Holds the source of the attempt in flight so that Cancel can stop it; the attempt's
        /// finally block clears it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public SearchingDeviceViewModel(IBluetoothService bluetoothService, 
            IFavoriteDeviceService favoriteDeviceService, 
            ILuxEyeControllerManager controllerManager,
            IKnownDeviceDataStore knownDeviceDataStore, 
            IEventAggregatorComponent eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _bluetoothService = bluetoothService;
            _favoriteDeviceService = favoriteDeviceService;
            _controllerManager = controllerManager;
            _knownDeviceDataStore = knownDeviceDataStore;
            IsSearching = true;
        }
 
        /// <summary>
        /// Empty when no favourite is loaded, so the label only names a device while one is being
        /// sought.
        /// </summary>
        public string SearchingDeviceString =>
            ShouldConnectToFavoriteDevice
                ? $"{AppResources.SearchingFor} '{_favoriteDevice.Name}' ..."
                : string.Empty;

        public string InfoMessage => DataContainer.OnConnectionMessage;

        public bool IsSearching { get; }

        private bool ShouldConnectToFavoriteDevice => _favoriteDevice != null;

        public ICommand SelectAnotherDeviceCommand => _selectAnotherDeviceCommand ??
            (_selectAnotherDeviceCommand = new Command(SelectAnotherDevice));

        public ICommand StopSearchingCommand =>
            _stopSearchingCommand ?? (_stopSearchingCommand = new Command(Cancel));

        public ICommand GoInDemoModeCommand =>
            _goInDemoModeCommand ?? (_goInDemoModeCommand = new Command(SelectDeviceType));

        private void SelectDeviceType()
        {
            // Kept in a field because OnCloseSelectEsmxTypeView reads the type picked in the modal
            // back from this same object.
            _selectEsmxTypeViewModelParameters = new SelectEsmxTypeViewModel.Parameter(true) {OnClose = OnCloseSelectEsmxTypeView};
            this.ShowModalViewModel<SelectEsmxTypeViewModel>(_selectEsmxTypeViewModelParameters);
        }

        private void OnCloseSelectEsmxTypeView()
        {
            // Demo mode uses whatever type the modal left on the parameter; Cancel then ends the
            // search and runs OnClose.
            _controllerManager.EnableDemoMode(_selectEsmxTypeViewModelParameters.EsmxType);
            Cancel();
        }

        public override void Start()
        {
            base.Start();

            // Cleanup removes these subscriptions with UnsubscribeAll.
            _eventAggregator.Subscribe<ControllerStateChangedEvent, ILuxEyeController>(OnDeviceStateChanged);
            _eventAggregator.Subscribe<DeviceAuthenticationCancelledEvent, IDevice>(OnAuthenticationCancelled);
            _eventAggregator.Subscribe<DeviceLostEvent, IDevice>(OnDeviceLost);

            _parameter = ClassParameter as Parameter;
        }

        private void OnAuthenticationCancelled(IDevice device)
        {
            Cancel();
        }

        private void OnDeviceStateChanged(ILuxEyeController controller)
        {
            // Only a transition to Online ends the search; every other state is ignored.
            if (controller.State != ControllerState.Online)
            {
                return;
            }

            Cancel();

            // In the admin app, a controller without an admin password opens the password screen,
            // unless the disconnect came from a suspend.
            if (Syrovio.IsAdminApp
                && !_controllerManager.ActiveController.HasAdminPassword
                && !_favoriteDeviceService.IsDisconnectedForSuspend)
            {
                DevicePasswordViewModel.Show(this);
            }
        }

        private async void OnDeviceLost(IDevice device)
        {
            // After 300 ms, it reconnects to the lost device's own id; AttemptConnectionAsync
            // decides whether to go ahead.
            await Task.Delay(300);

            AttemptConnectionAsync(device.Id);
        }

        private async void AttemptConnectionAsync(Guid deviceId)
        {
            // Nothing happens unless a favourite is loaded and the screen is visible. This
            // condition also ends the retry chain once the screen is suspended.
            if (ShouldConnectToFavoriteDevice && _isVisible)
            {
                var cancellationTokenSource = new CancellationTokenSource();
                try
                {
                    // Raised before connecting so the label shows the favourite's name.
                    RaisePropertyChanged(nameof(SearchingDeviceString));

                    _cancellationTokenSource = cancellationTokenSource;

                    await _bluetoothService.ConnectToDeviceByIdAsync(deviceId, cancellationTokenSource.Token);
                }
                catch (TaskCanceledException) { }
                catch (Exception exception)
                {
                    Mvx.Trace(exception.Message);

                    // Any other failure starts a new attempt with the same id at once. Retries
                    // repeat while a favourite is loaded and the screen stays visible.
                    AttemptConnectionAsync(deviceId);
                }
                finally
                {
                    // Runs when the first await completes, so a retry started from the catch block
                    // can already have replaced the field; only this attempt's own source is
                    // disposed here, and the field is cleared only if it still holds that source.
                    cancellationTokenSource.Dispose();
                    if (_cancellationTokenSource == cancellationTokenSource)
                        _cancellationTokenSource = null;
                }
            }
        }

        public override async void Resumed()
        {
            base.Resumed();
            _isVisible = true;

            Guid deviceId = default(Guid);
            // With no favourite id, deviceId stays Guid.Empty and the favourite is cleared.
            if (_favoriteDeviceService.GetFavoriteDeviceId() is Guid favoriteDeviceId)
            {
                deviceId = favoriteDeviceId;
                try
                {
                    // Reloaded on every Resumed; a database error or a missing favourite id
                    // resets it.
                    _favoriteDevice = await _knownDeviceDataStore.LoadAsync(deviceId);
                }
                catch (SQLite.SQLiteException)
                {
                    _favoriteDevice = null;
                }
            }
            else
            {
                _favoriteDevice = null;
            }

            // A null favourite counts as no auto-connect. Every path except an auto-connect
            // attempt calls Cancel, which closes the search and runs OnClose.
            if (!_bluetoothService.IsConnected) {
                if (_favoriteDevice?.AutoConnect ?? false) {
                    AttemptConnectionAsync(deviceId);
                } else {
                    Cancel();
                }
            } else {
                Cancel();
            }
        }

        public override Task Cleanup()
        {
            _eventAggregator.UnsubscribeAll();
            return base.Cleanup();
        }

        private void SelectAnotherDevice()
        {
            Cancel();
            this.ShowAsCleanViewModel<AvailableDevicesListViewModel>(null);
        }

        public override void Suspended()
        {
            base.Suspended();
            // AttemptConnectionAsync checks this flag, so no new attempts start while the screen
            // is hidden.
            _isVisible = false;
        }

        protected override void Cancel()
        {
            // The pending attempt is cancelled first, then the base cancel runs, then the opener's
            // callback. Each call to Cancel invokes OnClose again.
            _cancellationTokenSource?.Cancel();
            base.Cancel();
            _parameter?.OnClose();
        }

        /// <summary>
        /// Lets the opener choose modal presentation and supply a callback that Cancel invokes.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
            public Action OnClose { get; set; }
        }
    }
}
