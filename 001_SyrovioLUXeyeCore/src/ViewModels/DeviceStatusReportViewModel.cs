/*
 * Lets the user build a device status report, set its options and share it as an HTML page. Every
 * property reads and writes the DeviceStatusReport held by the Parameter passed in as
 * ClassParameter, so edits go straight into that shared object. The report's source is a project
 * or a set of devices. To choose one, the view model loads data from the stores, puts a selection
 * parameter into MemoryCache and shows the picker view model. The picker's OnOk callback then
 * copies the chosen ids back into the report and loads the matching commissionings. Loaded counts
 * the stored data first, and SelectSourceType uses those counts to decide which source options to
 * offer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class DeviceStatusReportViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Injected data stores and services; the three stores are queried for counts in Loaded and
        /// for full lists when a picker is opened.
        /// </summary>
        private readonly IUserDialogs _userDialogs;
        private readonly IProjectDataStore _projectDataStore;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownDeviceDataStore _deviceDataStore;
        private readonly IShareService _shareService;

        /// <summary>
        /// Limits applied after the ASCII filtering. For example, a 70-character name keeps its
        /// first 64 characters and a 300-character description keeps its first 256.
        /// </summary>
        private const int MaxNameSize = 64;
        private const int MaxDescriptionSize = 256;

        /// <summary>
        /// Each list is loaded at most once, the first time its picker opens, and reused by later
        /// picker openings of this view model.
        /// </summary>
        private List<DeviceInfo> _devices;
        private List<Commissioning> _commissionings;
        private List<Project> _projects;
        /// <summary>
        /// Kept after the picker is shown so the matching OnOk callback can read the selection the
        /// picker wrote into the same parameter object.
        /// </summary>
        private SelectDeviceViewModel.Parameter _selectDeviceViewModelParameter;
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        private SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;
        /// <summary>
        /// Set by Loaded and read by SelectSourceType; they stay 0 until Loaded has awaited all
        /// three counts.
        /// </summary>
        private int _projectsNumber;
        private int _devicesNumber;
        private int _commissioningsNumber;

        #region View-model observables properties

        public string Name
        {
            get => DeviceStatusReport.Name;
            set
            {
                // Only ASCII characters allowed
                var validatedString = Utils.Utils.GetOnlyAsciiSuportedString(value);

                // Cut string on max size.
                if (validatedString.Length > MaxNameSize)
                {
                    validatedString = validatedString.Substring(0, MaxNameSize);
                }

                // The filtered and truncated value is compared, not the raw input, so an input
                // that reduces to the current name raises no notifications.
                if (validatedString != DeviceStatusReport.Name)
                {
                    DeviceStatusReport.Name = validatedString;
                    RaisePropertyChanged();
                    // IsOkButtonShown also depends on the name, so it is raised as well and a view
                    // bound to it refreshes when the name changes.
                    RaisePropertyChanged(nameof(IsNameValid));
                    RaisePropertyChanged(nameof(IsOkButtonShown));
                }
            }
        }

        /// <summary>
        /// False for a null or empty name, which also hides the OK button through IsOkButtonShown.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrEmpty(Name);

        public string Description
        {
            get => DeviceStatusReport.Description;
            set
            {
                // Only ASCII characters allowed
                var validatedString = Utils.Utils.GetOnlyAsciiSuportedString(value);

                // Cut string on max size.
                if (validatedString.Length > MaxDescriptionSize)
                {
                    validatedString = validatedString.Substring(0, MaxDescriptionSize);
                }

                if (validatedString != DeviceStatusReport.Description)
                {
                    DeviceStatusReport.Description = validatedString;
                    RaisePropertyChanged();
                }
            }
        }


        /// <summary>
        /// Notifies only when the value changes, and only for itself. SelectFromSource,
        /// SelectionText and CanSend depend on it, so callers that change it raise those as well.
        /// </summary>
        public DeviceStatusReportSourceType ReportSourceType
        {
            get => DeviceStatusReport.DeviceStatusReportSourceType;
            set
            {
                var deviceStatusReport = DeviceStatusReport;
                if (deviceStatusReport.DeviceStatusReportSourceType != value)
                {
                    deviceStatusReport.DeviceStatusReportSourceType = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsUserPasswordIncluded
        {
            get => DeviceStatusReport.IsUserPasswordIncluded;
            set
            {
                DeviceStatusReport.IsUserPasswordIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAdminPasswordIncluded
        {
            get => DeviceStatusReport.IsAdminPasswordIncluded;
            set
            {
                DeviceStatusReport.IsAdminPasswordIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDeviceInfoIncluded
        {
            get => DeviceStatusReport.IsDeviceInfoIncluded;
            set
            {
                DeviceStatusReport.IsDeviceInfoIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool IsConfigurationParametersIncluded
        {
            get => DeviceStatusReport.IsConfigurationParametersIncluded;
            set => DeviceStatusReport.IsConfigurationParametersIncluded = value;
        }

        public bool IsDeviceNotificationStatusIncluded
        {
            get => DeviceStatusReport.IsDeviceNotificationStatusIncluded;
            set
            {
                DeviceStatusReport.IsDeviceNotificationStatusIncluded = value;
                RaisePropertyChanged();
            }
        }


        public bool IsOkButtonShown => IsNameValid;

        /// <summary>
        /// Label for the current source; any source type other than the two handled gives an empty
        /// string.
        /// </summary>
        public string SelectFromSource
        {
            get
            {
                if (ReportSourceType == DeviceStatusReportSourceType.FromDevices)
                {
                    return AppResources.SelectedDevices;
                }

                if (ReportSourceType == DeviceStatusReportSourceType.FromProject)
                {
                    return AppResources.Project;
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// For devices it shows a count, or All when every loaded device is selected. With 5
        /// devices loaded, 3 selected ids give "3" and 5 give All. While _devices has not been
        /// loaded, _devices?.Count is null, so the comparison fails and the plain count is shown.
        /// For a project it shows the project name, or empty when none is set.
        /// </summary>
        public string SelectionText
        {
            get
            {
                var deviceStatusReport = DeviceStatusReport;
                if (ReportSourceType == DeviceStatusReportSourceType.FromDevices)
                {
                    var ids = deviceStatusReport.ListOfDeviceIds;
                    if (ids == null || ids.Count == 0)
                    {
                        return "0";
                    }

                    if (ids.Count == _devices?.Count)
                    {
                        return AppResources.All;
                    }

                    return ids.Count.ToString();
                }

                if (ReportSourceType == DeviceStatusReportSourceType.FromProject)
                {
                    return deviceStatusReport.Project == null ? string.Empty : deviceStatusReport.Project.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// ClassParameter must be a Parameter; any other object makes this cast throw, and every
        /// property above reads through it.
        /// </summary>
        public DeviceStatusReport DeviceStatusReport => ((Parameter) ClassParameter).DeviceStatusReport;

        #endregion

        /// <summary>
        /// Only stores the dependencies and sets the title; the counts are fetched later in Loaded.
        /// </summary>
        public DeviceStatusReportViewModel(IUserDialogs userDialogs, IProjectDataStore projectDataStore, IKnownDeviceDataStore deviceDataStore, ICommissioningDataStore commissioningDataStore, IShareService shareService)
        {
            _userDialogs = userDialogs;
            _shareService = shareService;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _commissioningDataStore = commissioningDataStore;
            Title = AppResources.ReportDeviceStatus;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The three counts are awaited one after
        /// another, and the source-type fallback runs only once all of them have arrived.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            // Retrieve number of projects
            _projectsNumber = await _projectDataStore.CountAllAsync();

            // Retrieve number of devices
            _devicesNumber = await _deviceDataStore.CountAllAsync();

            // Retrieve number of commissionings
            _commissioningsNumber = await _commissioningDataStore.CountAllAsync();

            // If there is no project, select devices as report filter criteria.
            if (_projectsNumber == 0)
            {
                // Writes the report directly rather than through the ReportSourceType setter, so
                // both dependent notifications are raised here by hand.
                DeviceStatusReport.DeviceStatusReportSourceType = DeviceStatusReportSourceType.FromDevices;
                RaisePropertyChanged(nameof(ReportSourceType));
                RaisePropertyChanged(nameof(SelectFromSource));
            }
        }


        #region View-model commands

        /// <summary>
        /// A new Command is built on each read; it only calls Close.
        /// </summary>
        public ICommand OkCommand => new Command(Close);

        /// <summary>
        /// A project report needs a project set. A device report needs at least one selected id; a
        /// null id list makes the null-propagated comparison false.
        /// </summary>
        public bool CanSend
        {
            get
            {
                switch (ReportSourceType)
                {
                    case DeviceStatusReportSourceType.FromProject:
                        return DeviceStatusReport.Project != null;
                    case DeviceStatusReportSourceType.FromDevices:
                        return DeviceStatusReport.ListOfDeviceIds?.Count > 0;

                    default:
                        return false;
                }
            }
        }

        private ICommand _selectFromSourceCommand;

        /// <summary>
        /// Created on first access and cached in the backing field, so bindings get the same
        /// instance each time.
        /// </summary>
        public ICommand SelectFromSourceCommand => _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => { await Select(); }));

        /// <summary>
        /// Opens the picker that matches the current source type; any other source type opens
        /// nothing.
        /// </summary>
        private async Task Select()
        {
            if (ReportSourceType == DeviceStatusReportSourceType.FromDevices)
            {
                await SelectDevicesAsync();
            }
            else
            {

                if (ReportSourceType == DeviceStatusReportSourceType.FromProject)
                {
                    await SelectProjectAsync();
                }
            }
        }


        private ICommand _sendReportCommand;

        public ICommand SendReportCommand => _sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync));

        /// <summary>
        /// Async void command handler, so all failures are caught here. The loading dialog is
        /// hidden on both the success and the error path.
        /// </summary>
        private async void SendReportAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                var deviceStatusReport = DeviceStatusReport;

                // A project's devices are loaded only when its Devices collection is still null,
                // so a project loaded earlier is not reloaded.
                if (deviceStatusReport.DeviceStatusReportSourceType == DeviceStatusReportSourceType.FromProject && deviceStatusReport.Project.Devices == null)
                {
                    await _projectDataStore.LoadDevicesAsync(deviceStatusReport.Project);
                }

                // ListOfDevice can be null while ids are present, for example when the ids were
                // set without going through OnOkSelectDevice. UpdateDevicesFromIds then rebuilds
                // the device objects and their commissionings.
                if (deviceStatusReport.DeviceStatusReportSourceType == DeviceStatusReportSourceType.FromDevices && deviceStatusReport.ListOfDevice == null && deviceStatusReport.ListOfDeviceIds.Count > 0)
                {
                    await UpdateDevicesFromIds(deviceStatusReport);
                }


                // An empty page is not shared, but the loading dialog is still hidden below.
                var content = ReportUtilities.GetHtmlPage(deviceStatusReport);
                if (!string.IsNullOrEmpty(content))
                {
                    // The file name carries the local time as 14 digits in
                    // year-month-day-hour-minute-second order, so reports shared in different
                    // seconds get different names.
                    await _shareService.ShareHtmlPageAsync(content, $"DeviceStatusReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                _userDialogs.HideLoading();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(DeviceStatusReportViewModel), nameof(SendReportAsync));
                _userDialogs.HideLoading();
                _userDialogs.ShowError(e.Message);
            }
        }


        private ICommand _selectSourceTypeCommand;

        public ICommand SelectSourceTypeCommand => _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));

        /// <summary>
        /// With no devices stored, no options are shown at all. The project option is added only
        /// when at least one project exists; the devices option is added whenever the method gets
        /// this far.
        /// </summary>
        private void SelectSourceType()
        {
            if (_devicesNumber == 0)
            {
                return;
            }

            var options = new List<ActionSheetOption>();
            if (_projectsNumber > 0)
            {
                options.Add(CreateActionSheetOption(DeviceStatusReportSourceType.FromProject, OnFromProjectSelected));
            }

            options.Add(CreateActionSheetOption(DeviceStatusReportSourceType.FromDevices, OnFromDevicesSelected));

            var actionConfig = new ActionSheetConfig {Options = options};

            _userDialogs.ActionSheet(actionConfig);
        }


        /// <summary>
        /// Turns the source type into its display label through the converter; the converter's
        /// target type, parameter and culture arguments are passed as null.
        /// </summary>
        private static ActionSheetOption CreateActionSheetOption(DeviceStatusReportSourceType deviceStatusReportSourceType, Action action)
        {
            var commissioningReportSourceTypeToName = new CommissioningReportSourceTypeToNameConverter();
            return new ActionSheetOption(commissioningReportSourceTypeToName.Convert(deviceStatusReportSourceType, null, null, null).ToString(), action);
        }

        /// <summary>
        /// The project picker opens only when no project is chosen yet. SelectProjectAsync sets a
        /// default project before showing the picker, so the notifications below already reflect
        /// that default. OnOkSelectProject raises them again after the user confirms.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = DeviceStatusReportSourceType.FromProject;
            if (DeviceStatusReport.Project == null)
            {
                await SelectProjectAsync();
            }

            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// The device picker opens only when no id list exists; an empty list counts as an earlier
        /// choice and does not reopen it.
        /// </summary>
        private async void OnFromDevicesSelected()
        {
            ReportSourceType = DeviceStatusReportSourceType.FromDevices;
            if (DeviceStatusReport.ListOfDeviceIds == null)
            {
                await SelectDevicesAsync();
            }

            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        private ICommand _selectCommissioningsCommand;

        public ICommand SelectCommissioningsCommand => _selectCommissioningsCommand ?? (_selectCommissioningsCommand = new Command(async () => { await SelectCommissioningsAsync(); }));

        /// <summary>
        /// When no commissionings have been chosen yet, every loaded commissioning is preselected.
        /// An existing choice is copied with ToList, so edits in the picker leave the report
        /// unchanged until OnOk runs.
        /// </summary>
        private async Task SelectCommissioningsAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _commissionings = _commissionings ?? await _commissioningDataStore.LoadAllAsync();

                var report = DeviceStatusReport;
                var selectedCommissionings = report.ListOfCommissioningIds;

                _selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(false)
                {
                    Commissionings = _commissionings,
                    SelectedCommissionings = selectedCommissionings == null ? _commissionings.Select(d => d.Id).ToList() : selectedCommissionings.ToList(),
                    OnOk = OnOkSelectCommissionings
                };

                _userDialogs.HideLoading();

                // The parameter is stored under the target view model's name before ShowViewModel
                // is called, so it is already in place when that screen opens.
                MemoryCache[nameof(SelectCommissioningsViewModel)] = _selectComissioningsViewModelParameter;

                ShowViewModel<SelectCommissioningsViewModel>();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(DeviceStatusReportViewModel), nameof(SelectCommissioningsAsync));
                _userDialogs.HideLoading();
                _userDialogs.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Copies the confirmed ids into the report and resolves them to objects from the same list
        /// the picker showed. For example, ids [2, 5] keep only the commissionings whose Id is 2 or
        /// 5.
        /// </summary>
        private void OnOkSelectCommissionings()
        {
            var report = DeviceStatusReport;

            var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;
            report.ListOfCommissioningIds = selectedCommissionings;
            report.ListOfCommissionings = _selectComissioningsViewModelParameter.Commissionings.Where(c => selectedCommissionings.Contains(c.Id)).ToList();


            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }


        private ICommand _selectDevicesCommand;

        public ICommand SelectDevicesCommand => _selectDevicesCommand ?? (_selectDevicesCommand = new Command(async () => { await SelectDevicesAsync(); }));

        /// <summary>
        /// Same flow as the commissioning picker. All loaded devices are preselected the first
        /// time, and a copy of the current ids is passed in later.
        /// </summary>
        private async Task SelectDevicesAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _devices = _devices ?? await _deviceDataStore.LoadAllAsync();

                var report = DeviceStatusReport;
                var selectedDevices = report.ListOfDeviceIds;

                _selectDeviceViewModelParameter = new SelectDeviceViewModel.Parameter(false)
                {
                    Devices = _devices, 
                    SelectedDevices = selectedDevices == null ? _devices.Select(d => d.Id).ToList() : selectedDevices.ToList(),
                    OnOk = OnOkSelectDevice
                };

                _userDialogs.HideLoading();

                MemoryCache[nameof(SelectDeviceViewModel)] = _selectDeviceViewModelParameter;

                ShowViewModel<SelectDeviceViewModel>();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(DeviceStatusReportViewModel), nameof(SelectDevicesAsync));
                _userDialogs.HideLoading();
                _userDialogs.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Clearing Project makes the report hold only the device selection. Its commissionings are
        /// then loaded by device id; a failed load leaves an empty list (see
        /// LoadDeviceCommissionings).
        /// </summary>
        private async void OnOkSelectDevice()
        {
            var selectedDevices = _selectDeviceViewModelParameter.SelectedDevices;
            var deviceStatusReport = DeviceStatusReport;
            deviceStatusReport.Project = null;
            deviceStatusReport.ListOfDeviceIds = selectedDevices;
            deviceStatusReport.ListOfDevice = _selectDeviceViewModelParameter.Devices.Where(d => selectedDevices.Contains(d.Id)).ToList();

            var filter = new Filter {DeviceIds = deviceStatusReport.ListOfDeviceIds};
            deviceStatusReport.ListOfCommissionings = await LoadDeviceCommissionings(filter);

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }


        private ICommand _selectProjectCommand;

        public ICommand SelectProjectCommand => _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => { await SelectProjectAsync(); }));

        /// <summary>
        /// A report without a project defaults to the first loaded project, so the single-selection
        /// picker opens with one id already selected.
        /// </summary>
        private async Task SelectProjectAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _projects = _projects ?? await _projectDataStore.LoadAllAsync();

                var report = DeviceStatusReport;

                if (report.Project == null)
                {
                    report.Project = _projects[0];
                }

                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<int> { report.Project.Id }
                };

                _userDialogs.HideLoading();

                MemoryCache[nameof(SelectProjectViewModel)] = _selectProjectViewModelParameter;

                ShowViewModel<SelectProjectViewModel>();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(DeviceStatusReportViewModel), nameof(SelectProjectAsync));
                _userDialogs.HideLoading();
                _userDialogs.ShowError(e.Message);
            }
        }


        /// <summary>
        /// An empty selection clears the project. Otherwise the project object is replaced only
        /// when the chosen id differs, which keeps any devices already loaded on the current
        /// project. First throws if the id is not in _projects.
        /// </summary>
        private async void OnOkSelectProject()
        {
            var report = DeviceStatusReport;
            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;

            if (selectedProjects.Count == 0)
            {
                report.Project = null;
            }
            else
            {
                if (report.Project == null || report.Project.Id != selectedProjects[0])
                {
                    report.Project = _projects.First(x => x.Id == selectedProjects[0]);
                }
            }

            // The commissionings are filtered by the selected project ids; an empty selection
            // passes an empty ProjectIds list.
            var filter = new Filter { ProjectIds = selectedProjects };
            DeviceStatusReport.ListOfCommissionings = await LoadDeviceCommissionings(filter);

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }


        /// <summary>
        /// Failures are logged as warnings and turned into an empty list, so callers always get a
        /// non-null list and never see the exception.
        /// </summary>
        private async Task<List<Commissioning>> LoadDeviceCommissionings(Filter filter)
        {
            try
            {
                return await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(DeviceStatusReportViewModel), nameof(LoadDeviceCommissionings));
                return new List<Commissioning>();
            }
        }


        /// <summary>
        /// Loads the full device list from the store rather than the _devices cache, keeps those
        /// whose Id is in the report's ids, then loads the commissionings for the same ids.
        /// </summary>
        private async Task UpdateDevicesFromIds(DeviceStatusReport deviceStatusReport)
        {
            var filter = new Filter { DeviceIds = deviceStatusReport.ListOfDeviceIds };

            var devices = await _deviceDataStore.LoadAllAsync();

            deviceStatusReport.ListOfDevice = devices.Where(d => deviceStatusReport.ListOfDeviceIds.Contains(d.Id)).ToList();
            deviceStatusReport.ListOfCommissionings = await LoadDeviceCommissionings(filter);
        }

        #endregion


        /// <summary>
        /// Creates a new empty report for each parameter. The property is get-only, so the view
        /// model edits that one object in place and never replaces it.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                DeviceStatusReport = new DeviceStatusReport();
            }

            public DeviceStatusReport DeviceStatusReport { get; }
        }
    }
}
