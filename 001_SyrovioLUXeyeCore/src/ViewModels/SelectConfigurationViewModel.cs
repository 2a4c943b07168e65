/*
 * Lets the user pick a configuration profile for one device type and passes the choice back
 * through callbacks on a Parameter object. Start takes the parameter from ClassParameter, which
 * sets the title, the device type and whether the device's own current configuration is listed.
 * Loaded then fills ProfileList with groups: the current configuration when requested, then the
 * presets, then the stored custom configurations of the same type, leaving out an empty current or
 * custom group. Setting SelectedProfile stores the choice in the parameter and asks OnSelect to
 * confirm it. On success it closes the view and calls OnClose. Device state changes remove or
 * re-add the current-configuration group.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;

#endregion

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    ///     Select configuration.
    /// </summary>
    public class SelectConfigurationViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Dialog service that shows the loading indicator while Loaded builds the list.
        /// </summary>
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        #region Fields

        /// <summary>
        /// Source of the preset configurations and of the stored custom configurations.
        /// </summary>
        private readonly IConfigurationDataStore _configurationDataStore;

        /// <summary>
        /// Set through SelectConfigurationViewModelParameters. The selected profile is stored here,
        /// so the caller reads the choice from its own parameter object.
        /// </summary>
        private Parameter _parameter;
        /// <summary>
        /// Group for the device's current configuration. It is kept so that it can be removed from
        /// ProfileList when the device goes offline or into demo mode.
        /// </summary>
        private ConfigurationGroupListViewModel _currentProfile;
        #endregion

        #region Constructors

        /// <summary>
        ///     Create instance of <see cref="SelectConfigurationViewModel" />.
        /// </summary>
        public SelectConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
        {
            _configurationDataStore = configurationDataStore;
            _userDialogs = userDialogs;

            Title = AppResources.Profiles;

            ProfileList = new ObservableCollection<ConfigurationGroupListViewModel>();
        }

        #endregion

        #region Relay Commands

        /// <summary>
        /// One header group of the list: an observable collection of profile items with a long and
        /// a short group name. The loaders below set both names from localized resources.
        /// </summary>
        public class ConfigurationGroupListViewModel : ObservableCollection<ProfileListItemViewModel>
        {
            public ConfigurationGroupListViewModel(System.Collections.Generic.IEnumerable<ProfileListItemViewModel> configs) : base(configs) { }

            public string GroupLongName { get; set; }

            public string GroupShortName { get; set; }
        }
        /// <summary>
        ///     <see cref="ProfileList" />.
        /// </summary>
        public ObservableCollection<ConfigurationGroupListViewModel> ProfileList { get; }

        /// <summary>
        ///     Show (or hide) current profile at the beginning of profile list.
        /// </summary>
        public bool IsCurrentConfigurationShown { get; set; }

        /// <summary>
        ///     <see cref="SelectedProfile" />
        /// </summary>
        public ProfileListItemViewModel SelectedProfile
        {
            // Returns null until a parameter has been set.
            get { return _parameter?.SelectedProfile; }
            // The setter does not store the value itself. The async method writes it into the
            // parameter and clears it again if OnSelect rejects it.
            set { SetSelectedProfileAsync(value); }
        }

        /// <summary>
        ///     Parameters for <see cref="SelectConfigurationViewModel" />.
        /// </summary>
        public Parameter SelectConfigurationViewModelParameters
        {
            protected get { return _parameter; }
            set
            {
                // Assigning null clears the parameter but leaves Title and
                // IsCurrentConfigurationShown as they were.
                _parameter = value;
                if (_parameter == null)
                {
                    return;
                }
                Title = _parameter.Title;
                IsCurrentConfigurationShown = _parameter.IsCurrentConfigurationShown;
            }
        }

        /// <summary>
        /// Filters the presets and the custom configurations. It must also match the active
        /// controller for the current configuration to be listed. It reads the parameter, so it
        /// requires one to have been set.
        /// </summary>
        private EsmxType ConfigurationDeviceType => SelectConfigurationViewModelParameters.EsmxType;

        #endregion

        #region Relay Commands


        #endregion

        #region Methods

        private async void SetSelectedProfileAsync(ProfileListItemViewModel profile)
        {
            // Without a parameter there is nowhere to store the choice. A null profile, such as a
            // cleared list selection, is ignored.
            if (_parameter == null || profile == null)
            {
                return;
            }

            // The choice is stored before OnSelect runs, so the callback can read it from the
            // parameter.
            _parameter.SelectedProfile = profile;

            // With no OnSelect the choice is accepted. If OnSelect returns false, the selection is
            // cleared and the binding is refreshed so that no item shows as selected.
            if (_parameter.OnSelect != null && !await _parameter.OnSelect())
            {
                _parameter.SelectedProfile = null;
                RaisePropertyChanged(() => SelectedProfile);
                return;
            }
            RaisePropertyChanged(() => SelectedProfile);

            // Cancel is reached only after an accepted selection, and OnClose runs after it.
            Cancel();
            if (_parameter.OnClose != null)
            {
                _parameter.OnClose();
            }
        }

        /// <summary>
        ///     When view has loaded, execute this code.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            try
            {
                _userDialogs.ShowLoading();           
                // Groups are appended in a fixed order: current, presets, custom.
                if (IsCurrentConfigurationShown)
                {
                    _currentProfile = await LoadCurrentConfigurationAsync();

                    // The group is empty when the device is not online or is of another type. An
                    // empty group is not shown.
                    if (_currentProfile.Any())
                    {
                        ProfileList.Add(_currentProfile);
                    }
                }


                // The preset group is added even when it has no items.
                ProfileList.Add(LoadDefaultPresets());

                
                var customConfigs = await LoadMyConfigurationsAsync();
                if (customConfigs.Any())
                {
                    ProfileList.Add(customConfigs);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged as a warning. Groups added before the failure stay in the
                // list.
                Track.TrackWarning(ex, "SelectConfigurationViewModel", "Loaded");
            }
            finally
            {
                // The loading indicator is hidden after both success and failure.
                _userDialogs.HideLoading();
            }
        }

        protected override async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);

            switch (CurrentDeviceState)
            {
                // Demo is treated like Offline, so the device profile is shown only for a real
                // device.
                case ControllerState.Offline:
                case ControllerState.Demo:
                    // _currentProfile stays set after removal, so a later offline event calls
                    // Remove again; that does nothing when the group is already absent.
                    if (_currentProfile != null)
                    {
                        ProfileList.Remove(_currentProfile);
                    }
                    break;
                case ControllerState.Online:
                    // Only when the parameter asked for it: the group is reloaded from the device
                    // and appended at the end of ProfileList, after the groups already there.
                    if (IsCurrentConfigurationShown)
                    {
                        _currentProfile = await LoadCurrentConfigurationAsync();

                        if (_currentProfile.Any())
                        {
                            ProfileList.Add(_currentProfile);
                        }
                    }

                    break;
                // Any controller state other than Offline, Demo and Online throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        private async Task<ConfigurationGroupListViewModel> LoadCurrentConfigurationAsync()
        {
            var templist = new System.Collections.Generic.List<ProfileListItemViewModel>();
            // Both checks must pass. For example, with a parameter type of Dali and an active
            // controller of another type, the method returns an empty group.
            if (IsCurrentDeviceOnline && ConfigurationDeviceType == ActiveController.Type)
            {
                // Refreshes ActiveController.Configuration before its name and description are
                // read.
                await ActiveController.LoadConfigurationParametersFastAsync(false);

                var config = ActiveController.Configuration;
                var configInfo = config.Info;

                var name = configInfo.Name.Value;
                var description = configInfo.Description.Value;

                // A name that matches a preset is translated, and its description is translated
                // only when it is non-empty. Custom names stay as stored.
                if (IsPresetConfiguration(name))
                {
                    name = name.GetLocalizedProfileTypeName();

                    if (!string.IsNullOrEmpty(description))
                    {
                        description = description.GetLocalizedProfileTypeDescription(ActiveController.Type);
                    }
                }
                templist.Add(new ProfileListItemViewModel(config, name, description));
            }

            return new ConfigurationGroupListViewModel(templist)
            {
                GroupLongName = AppResources.CurrentConfigurations,
                GroupShortName = AppResources.Current
            };
        }

        /// <summary>
        /// True when the store holds a preset with this name for the filtered device type.
        /// </summary>
        private bool IsPresetConfiguration(String name)
        {
            return _configurationDataStore.GetPresetConfiguration(name, ConfigurationDeviceType) != null;
        }

        /// <summary>
        /// Presets come only from the store, filtered by device type. Their names and descriptions
        /// are localized through CreateProfileListItemViewModelFromConfiguration.
        /// </summary>
        private ConfigurationGroupListViewModel LoadDefaultPresets()
        {
            return
                new ConfigurationGroupListViewModel(
                    _configurationDataStore.GetPresetConfigurations(ConfigurationDeviceType)
                        .Select(CreateProfileListItemViewModelFromConfiguration)
                        .ToList())
                {
                    GroupLongName = AppResources.PresetConfigurations,
                    GroupShortName = AppResources.Preset
                };
        }

        private ProfileListItemViewModel CreateProfileListItemViewModelFromConfiguration(Configuration configuration)
        {
            return new ProfileListItemViewModel(configuration, configuration.Name.GetLocalizedProfileTypeName(),
                configuration.Description.GetLocalizedProfileTypeDescription(ConfigurationDeviceType));
        }

        /// <summary>
        /// Loads every stored configuration and keeps only those of the filtered type. Their names
        /// and descriptions are shown as stored, not localized.
        /// </summary>
        private async Task<ConfigurationGroupListViewModel> LoadMyConfigurationsAsync()
        {
            var configurations = await _configurationDataStore.LoadAllAsync();

            return
                new ConfigurationGroupListViewModel(
                    configurations.Where(configuration => configuration.Type == ConfigurationDeviceType)
                        .ToList()
                        .Select(cfg => new ProfileListItemViewModel(cfg, cfg.Name, cfg.Description)))
                {
                    GroupLongName = AppResources.CustomConfigurations,
                    GroupShortName = AppResources.Custom
                };
        }

        public override void Start()
        {
            base.Start();

            // If ClassParameter is null or not a Parameter, this assigns null and the defaults
            // below apply.
            SelectConfigurationViewModelParameters = ClassParameter as Parameter;

            if (SelectConfigurationViewModelParameters == null)
            {
                // Defaults: the generic Profiles title and no current-configuration group.
                Title = AppResources.Profiles;
                IsCurrentConfigurationShown = false;
            }
        }
        #endregion
        #region ClassParameter

        /// <summary>
        ///     Parameters for <see cref="SelectConfigurationViewModel" />.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            #region Constructors

            /// <summary>
            /// isModal is passed on to the base parameter.
            /// </summary>
            public Parameter(bool isModal) : base(isModal)
            {
            }

            #endregion

            #region Properties

            /// <summary>
            ///     Dialog title.
            /// </summary>
            public String Title { get; set; }


            /// <summary>
            ///     Show (or hide) current profile at the beginning of profile list.
            /// </summary>
            public bool IsCurrentConfigurationShown { get; set; }

            /// <summary>
            ///     Action that is triggered, when view has closed.
            /// </summary>
            public Action OnClose { get; set; }

            /// <summary>
            ///     Action that is triggeed, when view has closed with OK.
            /// </summary>
            public Func<Task<bool>> OnSelect { get; set; }

            /// <summary>
            ///     Select configurations of this esmx type.
            /// </summary>
            public EsmxType EsmxType { get; set; }

            /// <summary>
            ///     Selected profile.
            /// </summary>
            public ProfileListItemViewModel SelectedProfile { get; set; }

            #endregion
        }

        #endregion
    }
}
