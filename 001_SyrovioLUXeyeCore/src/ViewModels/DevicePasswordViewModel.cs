/*
 * Shows and edits the admin (config) password and the user password stored on the connected
 * device. Both are read from device parameters when the view loads and again each time the device
 * comes Online. The user password and its lock flag are read only while IsUserPasswordVisible is
 * true. Edits go through a prompt loop that re-asks until the text passes the character filter and
 * the 16-byte limit. Set*Async then writes the device parameter, updates the property, which
 * refreshes the masked preview and the dependent flags, and, while online, stores a copy keyed by
 * the active controller's Id. A navigation parameter (see Show) hides the user section and skips
 * some confirmations.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class DevicePasswordViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Receives a copy of every password written while the device is online, keyed by
        /// ActiveController.Id.
        /// </summary>
        private readonly IPasswordDataStore _passwordDataStore;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Last admin password read from or written to the device; null until the first successful
        /// load.
        /// </summary>
        private string _adminPassword;
        /// <summary>
        /// Display strings: either the plain password or one asterisk per character, depending on
        /// the matching Show* flag.
        /// </summary>
        private string _configPasswordPreview;
        private bool _isInfoForSetAdminPwdVisible;
        /// <summary>
        /// Mirrors the device's user-password lock flag; changing it through the property also
        /// writes it to the device.
        /// </summary>
        private bool _isUserPasswordLocked;
        private bool _isUserPasswordVisible;
        /// <summary>
        /// Null when the view is opened without a navigation parameter. When set, it drives IsModal
        /// and the info banner and suppresses the reset and generate-config confirmations.
        /// </summary>
        private Parameters _parameters;
        private bool _showConfigPassword;
        private bool _showUserPassword;
        private string _userPassword;
        private string _userPasswordPreview;

        public DevicePasswordViewModel(IUserDialogs userDialogs, IPasswordDataStore passwordDataStore)
        {
            Title = AppResources.DevicePasswordTitle;
            _userDialogs = userDialogs;
            _passwordDataStore = passwordDataStore;
            // Starts visible so a plain navigation loads the user password too; Start turns it off
            // when parameters are passed.
            _isUserPasswordVisible = true;
        }

        public bool Connected => IsCurrentDeviceOnline;

        public string AdminPassword
        {
            get { return _adminPassword; }
            set
            {
                _adminPassword = value;
                // The preview is recomputed on every assignment so the masked length follows the
                // new value; the banner flag is re-read from the parameters and is false when
                // there are none.
                SetConfigPasswordPreview();
                IsInfoForSetAdminPwdVisible = _parameters?.IsInfoForSetAdminPwdVisible ?? false;
                RaisePropertyChanged(() => AdminPassword);
                // These computed properties have no backing fields, so their change notifications
                // must be raised here whenever the password changes.
                RaisePropertyChanged(() => IsAdminPasswordMissing);
                RaisePropertyChanged(() => IsAdminPasswordExisting);
                RaisePropertyChanged(() => ContinueButtonText);
            }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                _userPassword = value;
                SetUserPasswordPreview();
                RaisePropertyChanged(() => UserPassword);
                RaisePropertyChanged(() => IsUserPasswordExisting);
            }
        }

        public string ConfigPasswordPreview
        {
            get { return _configPasswordPreview; }
            set
            {
                _configPasswordPreview = value;
                RaisePropertyChanged(() => ConfigPasswordPreview);
            }
        }

        public bool IsModal => _parameters != null && _parameters.IsModal;

        public string UserPasswordPreview
        {
            get { return _userPasswordPreview; }
            set
            {
                _userPasswordPreview = value;
                RaisePropertyChanged(() => UserPasswordPreview);
            }
        }

        public bool ShowUserPassword
        {
            get { return _showUserPassword; }
            set
            {
                // The equality guard stops a repeated assignment from re-raising the notification
                // and rebuilding the preview.
                if (_showUserPassword == value) return;
                _showUserPassword = value;
                RaisePropertyChanged(() => ShowUserPassword);
                // Refreshing the preview after the flag changes flips it between plain text and
                // asterisks.
                SetUserPasswordPreview();
            }
        }

        public bool LockUserPasswordVisible => IsUserPasswordVisible && Syrovio.AppType == AppType.Admin;

        public bool ShowConfigPassword
        {
            get { return _showConfigPassword; }
            set
            {
                if (_showConfigPassword == value) return;
                _showConfigPassword = value;
                RaisePropertyChanged(() => ShowConfigPassword);
                SetConfigPasswordPreview();
            }
        }

        /// <summary>
        /// Shows "Continue" once a non-empty admin password exists, otherwise "Skip"; its
        /// notification is raised from the AdminPassword setter.
        /// </summary>
        public string ContinueButtonText => IsAdminPasswordExisting ? AppResources.Continue : AppResources.Skip;

        public bool IsUserPasswordLocked
        {
            get { return _isUserPasswordLocked; }
            set
            {
                if (_isUserPasswordLocked == value) return;
                _isUserPasswordLocked = value;
                // The setter returns at once while the device write runs in the background. The
                // notification fires only after the write task completes, and the field keeps the
                // new value whether or not the write succeeded.
                LockUserPasswordAsync(_isUserPasswordLocked)
                    .ContinueWith(antecedentTask => { RaisePropertyChanged(() => IsUserPasswordLocked); });
            }
        }

        public bool IsUserPasswordVisible
        {
            get { return _isUserPasswordVisible; }
            set
            {
                _isUserPasswordVisible = value;
                RaisePropertyChanged(() => IsUserPasswordVisible);
            }
        }

        public bool IsInfoForSetAdminPwdVisible
        {
            get { return _isInfoForSetAdminPwdVisible; }
            set
            {
                _isInfoForSetAdminPwdVisible = value;
                RaisePropertyChanged(() => IsInfoForSetAdminPwdVisible);
            }
        }

        public bool IsAdminPasswordMissing => string.IsNullOrEmpty(AdminPassword);

        public bool IsAdminPasswordExisting => !string.IsNullOrEmpty(AdminPassword);

        public bool IsUserPasswordExisting => !string.IsNullOrEmpty(UserPassword);

        /// <summary>
        /// Each read of these properties creates a new Command; because the lambda is async,
        /// Execute returns before the device work finishes.
        /// </summary>
        public ICommand ChangeAdminPasswordCommand => new Command(async () => { await ChangeAdminPasswordAsync(); });

        public ICommand ResetAdminPasswordCommand => new Command(async () => { await ResetAdminPasswordAsync(); });

        public ICommand GenerateNewConfigPasswordCommand
            => new Command(async () => { await GenerateNewConfigPasswordAsync(); });

        public ICommand GenerateNewUserPasswordCommand
            => new Command(async () => { await GenerateNewUserPasswordAsync(); });

        public ICommand ResetUserPasswordCommand => new Command(async () => { await ResetUserPasswordAsync(); });

        public ICommand ChangeUserPasswordCommand => new Command(async () => { await ChangeUserPasswordAsync(); });

        public ICommand ExitCommand => new Command(GoBackHome);

        /// <summary>
        /// Exceptions are logged as warnings and swallowed, so the continuation in the
        /// IsUserPasswordLocked setter always runs.
        /// </summary>
        private async Task LockUserPasswordAsync(bool lockPassword)
        {
            try
            {
                await CurrentDeviceInfo.UserPasswordLockedParam.SetAsync(lockPassword);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(LockUserPasswordAsync));
            }
        }

        /// <summary>
        /// Example: with the show flag off, "abc12" becomes "*****" and null or "" becomes an empty
        /// string; with it on, the text is copied as is, so null stays null.
        /// </summary>
        private void SetConfigPasswordPreview()
        {
            if (_showConfigPassword)
            {
                ConfigPasswordPreview = AdminPassword;
            }
            else
            {
                ConfigPasswordPreview = !string.IsNullOrEmpty(AdminPassword)
                    ? new string('*', AdminPassword.Length)
                    : string.Empty;
            }
        }

        private void SetUserPasswordPreview()
        {
            if (_showUserPassword)
            {
                UserPasswordPreview = UserPassword;
            }
            else
            {
                UserPasswordPreview = !string.IsNullOrEmpty(UserPassword)
                    ? new string('*', UserPassword.Length)
                    : string.Empty;
            }
        }

        /// <summary>
        /// Without a navigation parameter nothing changes here. With one, the user section is
        /// hidden, so LoadFromDeviceAsync later reads only the admin password.
        /// </summary>
        public override void Start()
        {
            base.Start();
            if (ClassParameter == null) return;
            _parameters = (Parameters)ClassParameter;
            IsUserPasswordVisible = false;
            IsInfoForSetAdminPwdVisible = _parameters.IsInfoForSetAdminPwdVisible;
        }

        /// <summary>
        /// async void: both loaders catch their own exceptions, so nothing escapes to the caller
        /// here.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            await LoadFromDeviceAsync();
        }

        /// <summary>
        /// The admin password is read first; the user password and its lock flag follow only when
        /// the user section is visible. Each loader shows and hides its own loading dialog.
        /// </summary>
        public async Task LoadFromDeviceAsync()
        {
            await LoadAdminPasswordAsync();
            if (IsUserPasswordVisible)
            {
                await LoadUserPasswordAsync();
            }
        }

        private async Task LoadAdminPasswordAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                AdminPassword = await CurrentDeviceInfo.AdminPasswordParam.GetAsync(false);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(LoadAdminPasswordAsync));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        private async Task LoadUserPasswordAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                UserPassword = await CurrentDeviceInfo.UserPasswordParam.GetAsync(false);
                // Assigned through the property, so if the device value differs from the field,
                // the setter also writes that value back via LockUserPasswordAsync. The explicit
                // raises that follow cover the case where the equality guard skipped the
                // notification.
                IsUserPasswordLocked = await CurrentDeviceInfo.UserPasswordLockedParam.GetAsync(false);
                RaisePropertyChanged(() => IsUserPasswordLocked);
                RaisePropertyChanged(() => IsUserPasswordVisible);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(LoadUserPasswordAsync));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Reloads on every transition to Online so the fields match whichever device is now
        /// connected.
        /// </summary>
        protected override async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            if (CurrentDeviceState == ControllerState.Online)
            {
                await LoadFromDeviceAsync();
            }
        }

        public async Task ChangeAdminPasswordAsync()
        {
            // The prompt is prefilled with the current admin password and is masked unless the
            // config preview is shown.
            PromptConfig config = GetAdminPasswordPromptConfig(_showConfigPassword);
            bool isConfirmed = await ChangePasswordAsync(config);
            if (isConfirmed)
            {
                try
                {
                    // After a true result, config.Text holds the filtered, length-checked text
                    // from ChangePasswordAsync.
                    await SetAdminPasswordAsync(config.Text);
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(ChangeAdminPasswordAsync));
                }
            }
        }

        public async Task ResetAdminPasswordAsync()
        {
            try
            {
                // Confirmation is asked only when the view was opened without parameters; through
                // Show, the password is cleared straight away.
                if (_parameters == null &&
                    !await _userDialogs.ConfirmAsync(AppResources.ResetPasswordMessage, AppResources.ResetPassword,
                        AppResources.Ok, AppResources.Cancel))
                    return;
                await SetAdminPasswordAsync(string.Empty);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(ResetAdminPasswordAsync));
            }
        }

        private async Task SetAdminPasswordAsync(string password)
        {
            // Passwords longer than the device's 16 bytes are dropped silently, without writing or
            // reporting anything.
            if (Utils.Utils.StringToBytes(password).Length > 16) return;
            // The device write comes first: if it throws, neither the property nor the data store
            // changes, and the exception reaches the caller's catch.
            await CurrentDeviceInfo.AdminPasswordParam.SetAsync(password);
            AdminPassword = password;
            if (IsCurrentDeviceOnline)
            {
                await _passwordDataStore.SaveAdminPasswordAsync(ActiveController.Id, AdminPassword);
            }
        }

        private async Task GenerateNewConfigPasswordAsync()
        {
            try
            {
                if (_parameters == null &&
                    !await GetGenerateNewPasswordConfirmationAsync()) return;
                // The generated password is then shown in plain text so the user can read it.
                await SetAdminPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());
                ShowConfigPassword = true;
                RaisePropertyChanged(() => IsAdminPasswordMissing);
                RaisePropertyChanged(() => IsAdminPasswordExisting);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(GenerateNewConfigPasswordAsync));
            }
        }

        private async Task GenerateNewUserPasswordAsync()
        {
            try
            {
                // Unlike the config password, generating a user password always asks for
                // confirmation.
                if (!await GetGenerateNewPasswordConfirmationAsync()) return;
                await SetUserPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());
                ShowUserPassword = true;
                RaisePropertyChanged(() => IsUserPasswordExisting);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(GenerateNewUserPasswordAsync));
            }
        }

        private Task<bool> GetGenerateNewPasswordConfirmationAsync()
        {
            return _userDialogs.ConfirmAsync(AppResources.GenerateNewPasswordMessage,
                AppResources.GeneratePassword, AppResources.Ok, AppResources.Cancel);
        }

        private async Task ResetUserPasswordAsync()
        {
            try
            {
                if (!await _userDialogs.ConfirmAsync(AppResources.ResetUserPasswordMessage,
                    AppResources.ResetPassword, AppResources.Ok, AppResources.Cancel))
                    return;
                await SetUserPasswordAsync(string.Empty);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(ResetUserPasswordAsync));
            }
        }

        public async Task ChangeUserPasswordAsync()
        {
            PromptConfig config = GetUserPasswordPromptConfig(_showUserPassword);
            bool isConfirmed = await ChangePasswordAsync(config);
            if (isConfirmed)
            {
                try
                {
                    await SetUserPasswordAsync(config.Text);
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(DevicePasswordViewModel), nameof(ChangeUserPasswordAsync));
                }
            }
        }

        /// <summary>
        /// Same 16-byte limit and write order as SetAdminPasswordAsync.
        /// </summary>
        private async Task SetUserPasswordAsync(string password)
        {
            if (Utils.Utils.StringToBytes(password).Length > 16) return;
            await CurrentDeviceInfo.UserPasswordParam.SetAsync(password);
            UserPassword = password;
            if (IsCurrentDeviceOnline)
            {
                await _passwordDataStore.SaveUserPasswordAsync(ActiveController.Id, UserPassword);
            }
        }

        private PromptConfig GetAdminPasswordPromptConfig(bool showPassword)
        {
            PromptConfig config = CreatePasswordPromptConfig(showPassword);
            config.Text = AdminPassword;
            config.Title = AppResources.DeviceAdminPassword;
            config.Placeholder = AppResources.DeviceAdminPasswordPlaceHolder;
            return config;
        }

        private PromptConfig GetUserPasswordPromptConfig(bool showPassword)
        {
            PromptConfig config = CreatePasswordPromptConfig(showPassword);
            config.Text = UserPassword;
            config.Title = AppResources.DeviceUserPassword;
            config.Placeholder = AppResources.DeviceUserPasswordPlaceHolder;
            return config;
        }

        /// <summary>
        /// InputType.Default shows the typed text; InputType.Password masks it.
        /// </summary>
        private static PromptConfig CreatePasswordPromptConfig(bool showPassword)
        {
            return new PromptConfig
            {
                CancelText = AppResources.Cancel,
                InputType = showPassword ? InputType.Default : InputType.Password,
                OkText = AppResources.Ok
            };
        }

        /// <summary>
        /// Re-prompts with the same config until the user cancels (false) or the input passes both
        /// checks (true, with config.Text holding the accepted text). If the filter changes any
        /// character, the typed text is kept so it can be edited. If StringToBytes yields, for
        /// example, 20 bytes, the field is cleared instead. OnAction is nulled before each
        /// re-prompt, and a message explains the rejection.
        /// </summary>
        private async Task<bool> ChangePasswordAsync(PromptConfig config)
        {
            while (true)
            {
                PromptResult result = await _userDialogs.PromptAsync(config);
                if (!result.Ok) return false;
                string filteredText = Utils.Utils.GetOnlyAsciiSuportedString(result.Text);
                if (result.Text != filteredText)
                {
                    config.OnAction = null;
                    config.Message = AppResources.PasswordNotAllowedCharacter;
                    config.Text = result.Text;
                    continue;
                }
                config.Text = filteredText; // Update Text with Filtered Text
                byte[] bytes = Utils.Utils.StringToBytes(config.Text);
                if (bytes.Length > 16)
                {
                    config.OnAction = null;
                    config.Message = AppResources.PasswordTooLong;
                    config.Text = string.Empty;
                    continue;
                }
                break;
            }
            return true; // Is not Cancelled
        }

        /// <summary>
        /// Opens the view non-modally with the admin-password info banner. Because parameters are
        /// present, Start hides the user section, and resetting or generating the config password
        /// skips confirmation.
        /// </summary>
        public static void Show(BaseViewModel hostViewModel)
        {
            var parameters = new Parameters(false)
            {
                IsInfoForSetAdminPwdVisible = true
            };
            hostViewModel.ShowViewModel<DevicePasswordViewModel>(parameters);
        }

        /// <summary>
        /// Navigation parameter read in Start; only Show creates it in this class.
        /// </summary>
        private class Parameters : BaseViewModelParameter
        {
            public Parameters(bool isModal) : base(isModal)
            {
            }

            public bool IsInfoForSetAdminPwdVisible { get; set; }
        }
    }
}
