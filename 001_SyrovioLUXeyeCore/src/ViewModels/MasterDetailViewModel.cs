/*
 * Root menu view model: it builds the navigation menu, which differs between the admin and user
 * app, and rebuilds it whenever the device state changes. On each resume it gates the user first
 * on the agreement, then (admin app only) on registration, and otherwise may open a modal search
 * to reconnect to the favorite device. A static flag limits that automatic reconnect to the first
 * resume in the process, or to a resume where the favorite service reports a disconnect for
 * suspend and the controller is offline. When loaded it registers itself as a singleton and shows
 * the home page as root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Plugin.Settings.Abstractions;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Resources;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class MasterDetailViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance and survives re-creating this view model; once
        /// set, only the suspend condition in Resumed triggers another reconnect.
        /// </summary>
        private static bool _isInitialized;

        private readonly ISettings _settings;

        private readonly IUserService _userService;
        private readonly ICommissioningService _commissioningService;
        private readonly IFavoriteDeviceService _favoriteDeviceService;
        private MenuItemViewModel _selectedMenuItem;
        private SearchingDeviceViewModel.Parameter _reconnectingParameters;
        /// <summary>
        /// Set when the searching-device modal closes, so the resume that follows skips the
        /// reconnect check; it is then cleared.
        /// </summary>
        private bool _reconnectingClosed;

        public MasterDetailViewModel(IFavoriteDeviceService favoriteDeviceService, ICommissioningService commissioningService, IUserService userService, ISettings settings)
        {
            _commissioningService = commissioningService;
            _favoriteDeviceService = favoriteDeviceService;
            _userService = userService;
            _settings = settings;

            MenuItems = new ObservableCollection<MenuItemViewModel>();

            // Keeps UserName current when the user profile changes, not only on resume.
            EventAggregator.Subscribe<UserProfileChangedEvent>(LoadUserInfo);
        }

        public override void Start()
        {
            base.Start();
            UpdateMainMenu();

            if (Syrovio.IsAdminApp)
            {
                // The commissioning service is started only in the admin app.
                _commissioningService.EnsureStarted();
            }
        }

        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }

        public string UserName { get; private set; }

        public bool IsUserVisible => !string.IsNullOrEmpty(UserName);

        public string Version
        {
            get
            {
                // This stays empty, so the result is just the name and version, e.g. "Demo" and
                // "1.2.0" give "Demo v1.2.0".
                string buildDateTime = string.Empty;

                IAppInfo appInfo = this.GetService<IAppInfo>();
                return string.Format("{0} v{1}{2}", appInfo.ApplicationName, appInfo.Version, buildDateTime);
            }
        }

        public MenuItemViewModel SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            set
            {
                // Setting a non-null item runs its action at once; null only clears the selection,
                // and the change is raised in both cases.
                _selectedMenuItem = value;
                if (_selectedMenuItem != null)
                {
                    _selectedMenuItem.ActionCommand.Execute(null);
                }
                RaisePropertyChanged(nameof(SelectedMenuItem));
            }
        }

        /// <summary>
        /// Read from settings on every access, defaulting to false when the key is missing.
        /// </summary>
        public bool IsUserRegistered => _settings.GetValueOrDefault("IsUserRegistered", false);
        public bool IsAgreementAccepted => _settings.GetValueOrDefault("AgreementsAccepted", false);
        /// <summary>
        /// The admin app shows the menu only when both the agreement and registration are done; the
        /// user app needs only the agreement.
        /// </summary>
        public bool IsMenuVisible => (Syrovio.IsAdminApp) ? IsAgreementAccepted && IsUserRegistered : IsAgreementAccepted;
        
        private void UpdateMainMenu()
        {
            if (Syrovio.IsAdminApp)
            {
                CreateAdminAppMainMenu();
            }
            else
            {
                CreateUserAppMainMenu();
            }
            // MenuItems is refilled in place; the collection change is raised as well.
            RaisePropertyChanged(nameof(MenuItems));
        }

        protected override void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            // Rebuilding here makes the local parameters entry appear or disappear as the device
            // goes online or offline.
            UpdateMainMenu();
        }

        private void CreateUserAppMainMenu()
        {
            // Cleared first so repeated rebuilds do not duplicate entries.
            MenuItems.Clear();

            //devices
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "controls.png",
                Title = AppResources.ListOfDevices,
                Action = () => this.ShowViewModel<AvailableDevicesListViewModel>()
            });

            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "settings.png",
                Title = AppResources.Settings,
                Action = () => this.ShowViewModel<SettingsViewModel>()
            });

            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "about.png",
                Title = AppResources.About,
                Action = () => this.ShowViewModel<AboutViewModel>()
            });
        }

        private void CreateAdminAppMainMenu()
        {
            MenuItems.Clear();

            //devices
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "controls.png",
                Title = AppResources.ListOfDevices,
                Action = () => this.ShowViewModel<AvailableDevicesListViewModel>()
            });

            //local parameters
            if (!IsCurrentDeviceOffline)
            {

                MenuItems.Add(new MenuItemViewModel()
                {
                    IconSource = "currentconfiguration.png",
                    Title = AppResources.LocalParameters,
                    Action = () => this.ShowViewModel<CurrentConfigurationViewModel>()
                });
            }

            //Troubleshooting
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "troubleshooting.png",
                Title = AppResources.Troubleshooting,
                Action = ShowTroubleShootingPage
            });

            //Storage
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "storage.png",
                Title = AppResources.Storage,
                Action = () => this.ShowViewModel<StorageViewModel>()
            });

            //Setting
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "settings.png",
                Title = AppResources.Settings,
                Action = () => this.ShowViewModel<SettingsViewModel>()
            });

            //about page
            MenuItems.Add(new MenuItemViewModel()
            {
                IconSource = "about.png",
                Title = AppResources.About,
                Action = () => this.ShowViewModel<AboutViewModel>()
            });
        }

        private async Task ShowNetworkPageAsync()
        {
            // IsBusy covers the network load; on failure the error is logged, no page is shown,
            // and finally always resets IsBusy.
            try
            {
                IsBusy = true;
                await ActiveController.Network.LoadNetworkInfoAsync(false);
                this.ShowViewModel<NetworkViewModel>(new NetworkViewModel.Parameter(false)
                {
                    Network = ActiveController.Network
                });
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(NetworkViewModel), nameof(ShowNetworkPageAsync));
            }
            finally
            {
                IsBusy = false;
            }
        }

		private void ShowTroubleShootingPage()
		{
            // The root option only carries the list; each child has an empty sub-list, so the
            // options are one level deep.
            TroubleshootingOptionViewModel troubleshootingOption = new TroubleshootingOptionViewModel()
            {
                TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>
                {
                    new TroubleshootingOptionViewModel
                    {
                        Title = AppResources.TroubleshootingLedBlinkingGreen,
                        Description = AppResources.TroubleshootingLedBlinkingGreenDescription,
                        TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                    },
                    new TroubleshootingOptionViewModel
                    {
                        Title = AppResources.TroubleshootingLedBlinkingRed,
                        Description = AppResources.TroubleshootingLedBlinkingRedDescription,
                        TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                    },
                    new TroubleshootingOptionViewModel
                    {
                        Title = AppResources.TroubleshootingLedOnAutomatically,
                        Description = AppResources.TroubleshootingLedOnAutomaticallyDescription,
                        TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                    },
                    new TroubleshootingOptionViewModel
                    {
                        Title = AppResources.TroubleshootingLightSwitchesTooEarly,
                        Description = AppResources.TroubleshootingLightSwitchesTooEarlyDescription,
                        TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                    }
                }
            };
            // Only the child list is passed on, not the root option.
            this.ShowViewModel<TroubleshootingViewModel>(new TroubleshootingViewModel.Parameter(true)
			{
				TroubleshootingOptionViewModels = troubleshootingOption.TroubleshootingOptionList
			});
		}

        public override void Loaded()
        {
            base.Loaded();
            // This instance is registered in the container before the home page is shown as root.
            Mvx.RegisterSingleton(this);
            ShowAsRootViewModel<HomeViewModel>();
        }

        private void ShowAgreementPage()
        {
            ShowModalViewModel<AgreementViewModel>(new AgreementViewModel.Parameter(true));
        }

        private void ShowUserSettings()
        {
            ShowModalViewModel<UserDetailsViewModel>(new UserDetailsViewModel.Parameter(true));
        }

        public bool IsUserSettingsShown { get; set; }

        public bool IsAgreementPageShown { get; set; }

        public override void Resumed()
        {
            base.Resumed();
            // Only one branch runs per resume: agreement first, then admin registration, then the
            // reconnect check.
            if (!IsAgreementAccepted)
            {
                ShowAgreementPage();
            }
            else if (Syrovio.IsAdminApp && !IsUserRegistered)
            {
                ShowUserSettings();
            }
            else if (!_reconnectingClosed)
            {
                // With ?. a null controller makes the state comparison false, so after the first
                // run the reconnect happens only after a suspend disconnect with the controller
                // offline.
                if (!_isInitialized
                    || (_favoriteDeviceService.IsDisconnectedForSuspend
                        && ActiveController?.State == ControllerState.Offline))
                {
                    // Set before the favorite check, so a first resume with no favorite still
                    // counts and is not retried.
                    _isInitialized = true;
                    if (_favoriteDeviceService.GetFavoriteDeviceId() != null)
                    {
                        _reconnectingParameters = new SearchingDeviceViewModel.Parameter(true)
                        {
                            OnClose = OnCloseSearchingDeviceViewModel
                        };
                        ShowModalViewModel<SearchingDeviceViewModel>(_reconnectingParameters);
                    }
                }
            }

            // Cleared here, so closing the search modal skips the reconnect check on one resume
            // only.
            if (_reconnectingClosed)
            {
                _reconnectingClosed = false;
            }
            LoadUserInfo();
            // IsMenuVisible reads settings directly and has no other change notification, so it is
            // raised on every resume.
            RaisePropertyChanged(nameof(IsMenuVisible));
        }

        private void OnCloseSearchingDeviceViewModel()
        {
            _reconnectingClosed = true;
        }
        
        private void LoadUserInfo()
        {
            var user = _userService.GetUser();
            // The user name is refreshed on every resume as well as on profile change events.
            UserName = user.Name;
            RaisePropertyChanged(nameof(UserName));
            RaisePropertyChanged(nameof(IsUserVisible));
        }
    }
}
