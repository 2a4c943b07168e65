/*
 * Backs the settings page: the language display, navigation commands, and device options whose
 * visibility depends on whether the admin build is running and on the connection state. The
 * constructor sets the language fields and subscribes to presentation-mode events. Start and each
 * switch to Online read the user-password lock from the device and refresh the bindings, and
 * Resumed reads the language again. Presentation mode is changed through a confirm dialog and the
 * active controller. The device info view is opened after a fresh read and saves its data back to
 * the device when closed with OK. The IsBusy override ties the busy flag to the loading dialog.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.Testing;
using Xamarin.Forms;

#endregion

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    ///		General settings of application.
    /// </summary>
    [Permission(AppType.User)]
    public class SettingsViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IUserService _userService;

        #region Fields
        private string _flag;
        private string _languageName;
        /// <summary>
        /// In the user build this starts true, which hides the device password entry until
        /// LoadFromDeviceAsync reads the real lock state. In the admin build it stays false, and
        /// the visibility checks never depend on it.
        /// </summary>
        bool _isUserPasswordIsLocked;
        #endregion

        #region Constructors        

        /// <summary>
        ///     Create instance of <see cref="SettingsViewModel"/>.
        /// </summary>        
        public SettingsViewModel(IUserDialogs userDialogs, IUserService userService)
        {
            Title = AppResources.Settings;

            _userDialogs = userDialogs;
            _userService = userService;

            if (!Syrovio.IsAdminApp)
            {
                _isUserPasswordIsLocked = true;                
            }

            SetCurrentLanguage();

            // The handler only re-raises the toggle binding, since IsPresentationModeActive reads
            // IsPresentationMode and stores nothing itself.
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>(_ => OnPresentationModeChanged());
        }

        #endregion

        #region Relay Commands

        /// <summary>
        /// Name of current language.
        /// </summary>
        public string LanguageName
        {
            get
            {
                return _languageName;
            }
            set
            {
                _languageName = value;
                // Raises a change on every set, even when the value is the same.
                RaisePropertyChanged(() => LanguageName);
            }
        }

        /// <summary>
        /// Flag of current language.
        /// </summary>
        public string Flag
        {
            get
            {
                return _flag;
            }
            set
            {
                _flag = value;
                RaisePropertyChanged(() => Flag);
            }
        }
        /// <summary>
        ///     Is any device connected?
        /// </summary>
        public bool IsConnected
        {
            get { return IsCurrentDeviceOnline; }
        }

        /// <summary>
        /// Test is device selected is luxeye d
        /// </summary>
        public bool IsLuxEyeD
        {
            // True only when the active controller's type is Dali.
            get { return ActiveController.Type == EsmxType.Dali; }
        }

        /// <summary>
        /// Is device settings shown.
        /// </summary>
        public bool IsDeviceSettingsVisible
        {
            // Example: the user build in demo mode is hidden, because the password entry needs
            // Online and the errors filter needs the admin build. The admin build in demo mode is
            // shown, because demo counts as not offline.
            get { return IsCurrentDeviceOnline || (IsCurrentDeviceInDemoMode && (IsOpenDevicePasswordVisible || IsErrorsFilterVisible)); }
        }

        /// <summary>
        /// Is open device password involved.
        /// </summary>
        public bool IsOpenDevicePasswordVisible
        {
            // In the user build the entry needs an online device whose user password is not
            // locked. For example, online with a lock read as false makes it visible.
            get { return IsRunningAdminAppWithOperatingDevice || (!Syrovio.IsAdminApp && IsCurrentDeviceOnline && !_isUserPasswordIsLocked); }
        }

        /// <summary>
        /// Is errors filter involved.
        /// </summary>
        public bool IsErrorsFilterVisible
        {
            get { return IsRunningAdminAppWithOperatingDevice; }
        }

        /// <summary>
        /// Is presentation mode switch involved.
        /// </summary>
        public bool IsSwitchPresentationModeVisible
        {
            get { return IsRunningAdminAppWithOperatingDevice; }
        }

        /// <summary>
        /// Is device info involved.
        /// </summary>
        public bool IsDeviceInfoVisible
        {
            get { return IsRunningAdminAppWithOperatingDevice; }
        }

        /// <summary>
        /// Are we running the admin app and is there a live device on the other end?
        /// </summary>
        public bool IsRunningAdminAppWithOperatingDevice
        {
            // Not offline means either online or in demo mode.
            get { return Syrovio.IsAdminApp && !IsCurrentDeviceOffline; }
        }

        public bool IsPresentationModeActive
        {
            get { return IsPresentationMode; }
            set
            {
                // Setting the current value does nothing, so no confirm dialog opens.
                if (value == IsPresentationMode)
                {
                    return;
                }

                // The setter never writes IsPresentationMode. The shown state comes from the
                // controller once the change is done.
                ChangePresentationMode(value);
            }
        }

        private async void ChangePresentationMode(bool shouldEnable)
        {
            try
            {
                var activateMessage = shouldEnable ? AppResources.ActivatePresentationModeMessage : AppResources.StopPresentationModeMessage;

                // Asks with an empty title, using Yes and No buttons.
                var confirm = await _userDialogs.ConfirmAsync(activateMessage, string.Empty, AppResources.Yes, AppResources.No);

                // Declining skips the controller, but the finally block still re-raises the
                // property, so a switch the user moved returns to the device's actual state.
                if (!confirm)
                {
                    return;
                }
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (shouldEnable)
                {
                    await ActiveController.ActivatePresentationModeAsync();
                }
                else
                {
                    await ActiveController.StopPresentationModeAsync();
                }
            }
            finally
            {
                // Runs on decline, success and failure alike, so the loading dialog is hidden and
                // the switch re-reads IsPresentationMode every time.
                _userDialogs.HideLoading();
                RaisePropertyChanged(() => IsPresentationModeActive);
            }
        }

        public bool IsUserEugen
        {
            get
            {
                // True only when the current user's name equals one fixed string.
                return _userService.GetUser().Name == "Max Sample";
            }
        }

        /// <summary>
        ///     <see cref="OpenLanguageViewCommand" />.
        /// </summary>        
        public ICommand OpenLanguageViewCommand => new Command(() => this.ShowViewModel<LanguageViewModel>());

        /// <summary>
        ///     <see cref="GoInTestCommand" />.
        /// </summary>        
        public ICommand GoInTestCommand => new Command(() => this.ShowViewModel<MainTestViewModel>());

        /// <summary>
        ///     <see cref="OpenUserInfoViewCommand" />.
        /// </summary>
        public ICommand OpenUserInfoViewCommand => new Command(() => this.ShowViewModel<UserDetailsViewModel>()); 

        /// <summary>
        ///     <see cref="OpenErrorFiltersListCommand" />.
        /// </summary>
        public ICommand OpenErrorFiltersListCommand => new Command(() => this.ShowViewModel<ErrorsFilterListViewModel>(), () => IsDeviceSettingsVisible);

        /// <summary>
        ///     Open view for changing current user password.
        /// </summary>
        public ICommand OpenDevicePasswordViewCommand => new Command(() => this.ShowViewModel<DevicePasswordViewModel>());

        /// <summary>
        ///     Open device details view.
        /// </summary>
        public ICommand OpenDeviceInfoViewCommand => new Command(OpenDeviceInfoAsync);

        /// <summary>
        /// Reads the device info from the controller before navigating, so the view gets current
        /// values. A failure is logged as a warning, and the busy flag is cleared in the finally
        /// block.
        /// </summary>
        private async void OpenDeviceInfoAsync()
        {
            try
            {
                IsBusy = true;

                await ActiveController.ReadDeviceInfoAsync(true);

                // OnOk is set so that closing the view with OK writes the edited info back to the
                // device.
                this.ShowViewModel<DeviceInfoViewModel>(new DeviceInfoViewModel.Parameter(false)
                {
                    DeviceInfo = CurrentDeviceInfo,
                    IsReadOnly = false,
                    OnOk = OnCloseDeviceInfoAsync
                });
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "SettingsViewModel", "OpenDeviceInfoAsync");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        ///     Device info view closed with OK.
        /// </summary>
        private async void OnCloseDeviceInfoAsync()
        {
            try
            {
                // Setting IsBusy shows the loading dialog through the override. The Loading scope
                // adds a labeled indicator that closes once PersistDeviceInfoAsync finishes.
                IsBusy = true;
                using (_userDialogs.Loading(AppResources.IsSavingToDevice))
                {
                    await ActiveController.PersistDeviceInfoAsync();
                }

                // IsBusy is cleared here and in the catch block, because there is no finally, so
                // both the success and the failure path hide the dialog.
                IsBusy = false;
                _userDialogs.ShowSuccess(AppResources.IsSavedToDevice);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Track.TrackWarning(ex, "SettingsViewModel", "OnCloseDeviceInfoAsync");
            }
        }

        #endregion

        public override bool IsBusy
        {
            get { return base.IsBusy; }
            set
            {
                base.IsBusy = value;

                // Reads back the base value after the set and shows or hides the loading dialog to
                // match.
                if (IsBusy)
                {
                    _userDialogs.ShowLoading();
                }
                else
                {
                    _userDialogs.HideLoading();
                }
            }
        }

        #region private functions
        private async Task LoadFromDeviceAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                // The lock state is read only in the user build, where the password entry depends
                // on it.
                if (!Syrovio.IsAdminApp)
                {
                    _isUserPasswordIsLocked = await CurrentDeviceInfo.UserPasswordLockedParam.GetAsync(false);
                    RaisePropertyChanged(() => IsOpenDevicePasswordVisible);
                }

                // The toggle is refreshed after every load, so it reflects the device's
                // presentation mode.
                RaisePropertyChanged(() => IsPresentationModeActive);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "SettingsViewModel", "LoadFromDeviceAsync");
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        protected override async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);

            // Demo mode and any other state only get the IsDeviceSettingsVisible raise at the end.
            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    RaiseAllPropertiesChanged();
                    break;
                case ControllerState.Online:
                    // Awaited so that the bindings raised next see the lock value just read.
                    await LoadFromDeviceAsync();
                    RaiseAllPropertiesChanged();
                    break;
            }

            RaisePropertyChanged(() => IsDeviceSettingsVisible);
        }

        private void OnPresentationModeChanged()
        {
            RaisePropertyChanged(() => IsPresentationModeActive);
        }

        public override async void Start()
        {
            base.Start();

            // Loads for both online and demo mode, since either counts as not offline.
            if (!IsCurrentDeviceOffline)
            {
                await LoadFromDeviceAsync();
            }
        }

        public override void Resumed()
        {
            base.Resumed();

            // Reads the language again so that the page shows the current localization each time
            // it resumes.
            SetCurrentLanguage();
        }


        private void SetCurrentLanguage()
        {
            // The language name is shown in upper case. The flag is the localized file name for
            // flag.png.
            LanguageName = LocalizationService.CurrentLanguage.Name.ToUpper();
            Flag = LocalizationService.GetLocalizedFileName("flag.png", false);
        }
        #endregion
    }
}
