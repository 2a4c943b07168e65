/*
 * Edits one project's name and description and can set its GPS location, working on the Project
 * carried in the navigation Parameter. Start copies the name and description into local fields.
 * The setters filter and trim those fields, and CanSave compares them with the project to enable
 * saving. Save writes the fields back, closes the screen in create mode and then calls the
 * caller's SaveProject callback. Opening the device list keeps its parameter, so that Resumed and
 * CanSave can react to device changes.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ProjectViewModel : ConnectionBaseViewModel
    {
        #region Constants

        /// <summary>
        /// The limits are in characters and apply after filtering; longer input is cut to these
        /// lengths.
        /// </summary>
        private const int MaxNameSize = 16;
        private const int MaxDescriptionSize = 64;

        #endregion
        #region Fields

        private readonly ILocationService _locationService;
        private readonly IConnectivity _connectivity;
        private readonly IUserDialogs _userDialogs;

        private string _name;
        private string _description;

        private Command _saveCommand;

        private ICommand _showDevicesCommand;
        /// <summary>
        /// Set by ShowDevicesAsync so that CanSave and Resumed can read its HasChanges flag; it
        /// stays null until the device list has been opened.
        /// </summary>
        private ProjectDevicesListViewModel.Parameter _projectsDevicesViewModelParameter;

        #endregion
        #region Constructors

        public ProjectViewModel(IUserDialogs userDialogs, IConnectivity connectivity, ILocationService locationService)
        {
            Title = AppResources.DeviceInfo;
            _userDialogs = userDialogs;
            _connectivity = connectivity;
            _locationService = locationService;
        }

        #endregion
        #region Properties
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }
            public ViewMode ViewMode { get; set; }
            public Project Project { get; set; }

            /// <summary>
            /// Called at the end of Save, after the edited fields have been copied into Project.
            /// </summary>
            public Action SaveProject { get; set; }

            public string Title { get; set; }

        }

        public string Name
        {
            get { return _name; }
            set
            {
                // A null value is stored as is and raises no notifications, so CanSave and the
                // save command are not re-evaluated.
                if (value == null)
                {
                    _name = null;
                    return;
                }
                _name = Utils.Utils.GetOnlyAsciiSuportedString(value);
                if (_name.Length > MaxNameSize)
                {
                    _name = _name.Substring(0, MaxNameSize);
                }


                // Notifies only when filtering or trimming altered the input, so the bound field
                // is redrawn with the corrected text. For example, a 20-character name keeps its
                // first 16 characters and the view is told to show them.
                if (value != _name)
                {
                    RaisePropertyChanged(() => Name);
                }

                RaisePropertyChanged(() => IsNameValid);
                RaisePropertyChanged(() => CanSave);

                _saveCommand?.ChangeCanExecute();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value == null)
                {
                    _description = null;
                    return;
                }

                _description = Utils.Utils.GetOnlyAsciiSuportedString(value);
                if (_description.Length > MaxDescriptionSize)
                {
                    _description = _description.Substring(0, MaxDescriptionSize);
                }

                // Same rule as Name with a 64-character limit, but the description never affects
                // IsNameValid.
                if (value != _description)
                {
                    RaisePropertyChanged(() => Description);
                }

                RaisePropertyChanged(() => CanSave);

                _saveCommand?.ChangeCanExecute();
            }
        }

        public ICommand UpdateLocationCommand => new Command(UpdateLocationAsync);

        private async void UpdateLocationAsync()
        {
            // Without location access, a toast is shown and the project is left untouched.
            if (!_locationService.IsLocationAvailable)
            {
                _userDialogs.Toast(AppResources.LocationPermission);
                return;
            }

            try
            {
                // Cancelling the progress dialog cancels this token, which is passed to
                // GetLocationAsync.
                var src = new System.Threading.CancellationTokenSource();

                var config = new ProgressDialogConfig
                {
                    AutoShow = true,
                    CancelText = AppResources.Cancel,
                    IsDeterministic = false,
                    MaskType = MaskType.Black,
                    Title = AppResources.FindingLocation,
                    OnCancel = src.Cancel
                };

                using (_userDialogs.Progress(config))
                {
                    var location = await _locationService.GetLocationAsync(src.Token);

                    var project = Project;
                    project.Latitude = location.Latitude;
                    project.Longitude = location.Longitude;
                    // The old street address is cleared first, so Location falls back to
                    // coordinates while the address lookup runs.
                    project.StreetAddress = null;
                    RaisePropertyChanged(() => Location);

                    var validStreetAddress = await _locationService.UpdateStreetAddressAsync(location);

                    // The address is kept only if the lookup reported success and the device is
                    // online; otherwise the coordinates stay as the displayed location.
                    if (_connectivity.IsConnected && validStreetAddress)
                    {
                        project.StreetAddress = location.StreetAddress;
                        RaisePropertyChanged(() => Location);
                    }
                }
            }
            catch (Exception e)
            {
                // async void: errors are shown and tracked here instead of escaping.
                _userDialogs.ShowError(e.Message);
                Track.TrackWarning(e, "ProjectViewModel", "UpdateLocationAsync");
            }
        }

        public string Location
        {
            get
            {
                var p = Project;
                var l = p.Location;

                // The order is a placeholder text when there is no location, then a non-empty
                // street address, then the two readable coordinates.
                if (l == null)
                {
                    return AppResources.NotGpsCoordinates;
                }

                if (!string.IsNullOrEmpty(p.StreetAddress))
                {
                    return p.StreetAddress;
                }

                return $"{l.HumanReadableLatitude}   {l.HumanReadableLongitude}";
            }
        }

        public bool IsNameValid => !string.IsNullOrEmpty(Name);

        public bool CanSave
        {
            get
            {
                var p = Project;

                // && binds tighter than ||. The result is true when the name changed and is
                // non-empty, or the description changed, or the device list reports changes. For
                // example, clearing the name alone gives false, while clearing it and also editing
                // the description gives true.
                return p.Name != _name && IsNameValid || p.Description != _description ||
                       (_projectsDevicesViewModelParameter?.HasChanges ?? false);
            }
        }

        #endregion
        #region Methods

        public override void Start()
        {
            base.Start();

            // With a parameter, the fields start as copies of the project, so CanSave starts false
            // unless filtering or trimming changed the stored values.
            if (ClassParameter != null)
            {
                Name = Project.Name;
                Title = ((Parameter) ClassParameter).Title;
                Description = Project.Description;
            }
            else
            {
                Name = null;
                Title = null;
                Description = null;
            }
        }

        /// <summary>
        /// Disabled while busy or when CanSave is false; the setters' ChangeCanExecute calls keep
        /// this state current.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await Save(), () => CanSave && !IsBusy));

        private async System.Threading.Tasks.Task Save()
        {
            if (!IsNameValid)
            {
                await _userDialogs.ConfirmAsync(AppResources.NameOfProjectIsMandatoryMessage);
                return;
            }

            // Stops a second save from starting while one is in progress.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                _saveCommand?.ChangeCanExecute();

                var p = Project;
                p.Name = Name;
                p.Description = Description;

                // Device changes count as saved once the fields are written back, so CanSave no
                // longer sees them.
                if (_projectsDevicesViewModelParameter != null)
                    _projectsDevicesViewModelParameter.HasChanges = false;

                // Create mode closes the screen before the callback runs. Other modes stay open
                // and re-evaluate CanSave, which is now false because the fields match the
                // project.
                if (((Parameter)ClassParameter).ViewMode == ViewMode.Create)
                {
                    Cancel();
                }
                else
                {
                    RaisePropertyChanged(() => CanSave);
                }

                ((Parameter)ClassParameter).SaveProject?.Invoke();
            }
            finally
            {
                // Always clears busy and refreshes the command, even if the callback throws.
                IsBusy = false;
                _saveCommand?.ChangeCanExecute();
            }
        }

        public ICommand ShowDevicesCommand => _showDevicesCommand ?? (_showDevicesCommand = new Command(ShowDevicesAsync));

        private void ShowDevicesAsync()
        {
            try
            {
                _projectsDevicesViewModelParameter = new ProjectDevicesListViewModel.Parameter(Project, false)
                {
                    IsAddRemoveAllowed = true,
                    IsViewingDeviceInfoAllowed = true
                };
                ShowViewModel<ProjectDevicesListViewModel>(_projectsDevicesViewModelParameter);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, "ProjectViewModel", "ShowDevicesAsync");
                _userDialogs.ShowError(e.Message);
            }
        }

        #endregion

        #region LifeCylce

        public override void Resumed()
        {
            base.Resumed();

            // The device count and CanSave are refreshed only when the device list flagged
            // changes.
            if (_projectsDevicesViewModelParameter?.HasChanges ?? false)
            {
                RaisePropertyChanged(() => DeviceIds);
                RaisePropertyChanged(() => CanSave);
                _saveCommand?.ChangeCanExecute();
            }
        }
        #endregion
        #region Project Fields

        /// <summary>
        /// Requires ClassParameter to be a non-null Parameter.
        /// </summary>
        public Project Project => ((Parameter)ClassParameter).Project;

        public string DeviceIds
        {
            get
            {
                // The device count as text, or null when the project's Devices is null.
                return Project.Devices?.Count.ToString();
            }
        }

        public string CommissioningsCount { get; set; }
        #endregion
    }
}
