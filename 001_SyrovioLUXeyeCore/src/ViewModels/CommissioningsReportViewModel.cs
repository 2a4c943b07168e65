/*
 * Edits a commissioning report and shares it as an HTML page. The report object lives in the
 * navigation parameter, and every bound property reads and writes straight through to it. The
 * report's source is devices, one project or a set of commissionings. Each selection command loads
 * its list from a data store once and caches it in a field. It then opens a picker view model
 * whose parameter carries an OnOk callback, and that callback writes the chosen ids and matching
 * objects back into the report and refreshes the dependent properties. Sending builds the HTML
 * with ReportUtilities and passes it to the share service.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Contracts;
    using Converters;
    using Models.App;
    using Models.Device;
    using global::Syrovio.LUXeye.Core.Utils;
    using Resources;
    using Xamarin.Forms;

    /// <summary>
    /// Title, ClassParameter, ShowViewModel and RaisePropertyChanged are used below without being
    /// declared here, so they come from the base chain.
    /// </summary>
    public class CommissioningsReportViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IProjectDataStore _projectDataStore;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownDeviceDataStore _deviceDataStore;
        private readonly IShareService _shareService;
        /// <summary>
        /// Both limits are applied after ASCII filtering and keep the leading characters, so a
        /// 70-character name is stored as its first 64.
        /// </summary>
        private const int MaxNameSize = 64;
        private const int MaxDescriptionSize = 256;
        /// <summary>
        /// These caches stay null until the first matching selection, then are reused for the life
        /// of this instance, so later changes in the stores are not picked up.
        /// </summary>
        private List<DeviceInfo> _devices;
        private List<Commissioning> _commissionings;
        private List<Project> _projects;
        /// <summary>
        /// The last parameter handed to each picker is kept so its OnOk callback can read the
        /// user's choice back from the same object.
        /// </summary>
        private SelectDeviceViewModel.Parameter _selectDeviceViewModelParameter;
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        private SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;
        /// <summary>
        /// These are filled by Loaded. _devicesNumber gates SelectSourceType and stays 0 until its
        /// await in Loaded completes.
        /// </summary>
        private int _projectsNumber;
        private int _devicesNumber;
        private int _commissioningsNumber;

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        private ICommand _selectFromSourceCommand;
        private ICommand _sendReportCommand;
        private ICommand _selectSourceTypeCommand;
        private ICommand _selectCommissioningsCommand;
        private ICommand _selectDevicesCommand;
        private ICommand _selectProjectCommand;

        public CommissioningsReportViewModel(
            IUserDialogs userDialogs,
            IProjectDataStore projectDataStore,
            IKnownDeviceDataStore deviceDataStore,
            ICommissioningDataStore commissioningDataStore,
            IShareService shareService)
        {
            _userDialogs = userDialogs;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _commissioningDataStore = commissioningDataStore;
            _shareService = shareService;

            Title = AppResources.ReportCommissionings;
        }

        public string Name
        {
            get
            {
                return CommissioningReport.Name;
            }

            set
            {
                // The comparison below uses the filtered, truncated value, so input that filters
                // down to the stored name raises no change.
                var trimmedName = Utils.GetOnlyAsciiSuportedString(value);

                if (trimmedName.Length > MaxNameSize)
                {
                    trimmedName = trimmedName.Substring(0, MaxNameSize);
                }

                if (trimmedName != CommissioningReport.Name)
                {
                    CommissioningReport.Name = trimmedName;

                    RaisePropertyChanged(() => Name);
                    // IsNameValid and IsOkButtonShown depend on Name, so they are raised here.
                    RaisePropertyChanged(() => IsNameValid);
                    RaisePropertyChanged(() => IsOkButtonShown);
                }
            }
        }

        /// <summary>
        /// False for null, empty or whitespace-only names, so the OK button is hidden in those
        /// cases.
        /// </summary>
        public bool IsNameValid
        {
            get { return !string.IsNullOrWhiteSpace(Name); }
        }

        public string Description
        {
            get
            {
                return CommissioningReport.Description;
            }

            set
            {
                // Uses the same filter-then-truncate rule as Name, with a limit of 256.
                var trimmedDescription = Utils.GetOnlyAsciiSuportedString(value);

                if (trimmedDescription.Length > MaxDescriptionSize)
                {
                    trimmedDescription = trimmedDescription.Substring(0, MaxDescriptionSize);
                }

                if (trimmedDescription != CommissioningReport.Description)
                {
                    CommissioningReport.Description = trimmedDescription;

                    RaisePropertyChanged(() => Description);
                }
            }
        }

        public CommissioningsReportSourceType ReportSourceType
        {
            get
            {
                return CommissioningReport.CommissioningsReportSourceType;
            }

            set
            {
                // Only the source type itself is raised here; SelectFromSource, SelectionText and
                // CanSend are raised by the On*Selected handlers that set it.
                if (CommissioningReport.CommissioningsReportSourceType != value)
                {
                    CommissioningReport.CommissioningsReportSourceType = value;

                    RaisePropertyChanged(() => ReportSourceType);
                }
            }
        }

        public bool IsUserPasswordIncluded
        {
            get
            {
                return CommissioningReport.IsUserPasswordIncluded;
            }

            set
            {
                // These flag setters write and notify unconditionally, even when the value is
                // unchanged.
                CommissioningReport.IsUserPasswordIncluded = value;

                RaisePropertyChanged(() => IsUserPasswordIncluded);
            }
        }

        public bool IsAdminPasswordIncluded
        {
            get
            {
                return CommissioningReport.IsAdminPasswordIncluded;
            }

            set
            {
                CommissioningReport.IsAdminPasswordIncluded = value;

                RaisePropertyChanged(() => IsAdminPasswordIncluded);
            }
        }

        public bool IsDeviceInfoIncluded
        {
            get
            {
                return CommissioningReport.IsDeviceInfoIncluded;
            }

            set
            {
                CommissioningReport.IsDeviceInfoIncluded = value;

                RaisePropertyChanged(() => IsDeviceInfoIncluded);
            }
        }

        public bool IsConfigurationParametersIncluded
        {
            get
            {
                return CommissioningReport.IsConfigurationParametersIncluded;
            }

            set
            {
                CommissioningReport.IsConfigurationParametersIncluded = value;
            }
        }

        /// <summary>
        /// The new modifier hides an inherited member of the same name, and this version is backed
        /// by the report's flag.
        /// </summary>
        public new bool IsDeviceNotificationStatusIncluded
        {
            get
            {
                return CommissioningReport.IsDeviceNotificationStatusIncluded;
            }

            set
            {
                CommissioningReport.IsDeviceNotificationStatusIncluded = value;

                RaisePropertyChanged(() => IsDeviceNotificationStatusIncluded);
            }
        }

        /// <summary>
        /// Mirrors IsNameValid, which is why the Name setter raises both together.
        /// </summary>
        public bool IsOkButtonShown
        {
            get { return IsNameValid; }
        }

        /// <summary>
        /// Label for the current source. Any enum value not listed yields an empty string.
        /// </summary>
        public string SelectFromSource
        {
            get
            {
                switch (ReportSourceType)
                {
                    case CommissioningsReportSourceType.FromDevices:
                        return AppResources.SelectedDevices;

                    case CommissioningsReportSourceType.FromProject:
                        return AppResources.Project;

                    case CommissioningsReportSourceType.FromCommissionings:
                        return AppResources.Commissionings;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Shows how much is selected. The count is compared with the cached list, so 3 of 5 loaded
        /// devices shows "3" and 5 of 5 shows the All text. A project source shows the project's
        /// name, or empty when none is set.
        /// </summary>
        public string SelectionText
        {
            get
            {
                if (ReportSourceType == CommissioningsReportSourceType.FromDevices)
                {
                    var listOfDeviceIds = CommissioningReport.ListOfDeviceIds;

                    if (listOfDeviceIds == null || listOfDeviceIds.Count == 0)
                    {
                        return 0.ToString();
                    }

                    if (listOfDeviceIds.Count == _devices.Count)
                    {
                        return AppResources.All;
                    }

                    return listOfDeviceIds.Count.ToString();
                }
                else if (ReportSourceType == CommissioningsReportSourceType.FromCommissionings)
                {
                    var listOfCommissioningIds = CommissioningReport.ListOfCommissioningIds;

                    if (listOfCommissioningIds == null || listOfCommissioningIds.Count == 0)
                    {
                        return 0.ToString();
                    }

                    if (listOfCommissioningIds.Count == _commissionings.Count)
                    {
                        return AppResources.All;
                    }

                    return listOfCommissioningIds.Count.ToString();
                }
                else if (ReportSourceType == CommissioningsReportSourceType.FromProject)
                {
                    return CommissioningReport.Project?.Name ?? string.Empty;
                }

                return string.Empty;
            }
        }

        public CommissioningReport CommissioningReport
        {
            // Casts ClassParameter to the nested Parameter, so navigating here with any other
            // parameter type throws on first access.
            get { return ((Parameter)ClassParameter).CommissioningReport; }
        }

        /// <summary>
        /// The three counts are awaited one after another; until each completes its field remains
        /// 0.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            _projectsNumber = await _projectDataStore.CountAllAsync();
            _devicesNumber = await _deviceDataStore.CountAllAsync();
            _commissioningsNumber = await _commissioningDataStore.CountAllAsync();
        }

        public ICommand OkCommand
        {
            // A new Command is built on every read, and it simply closes the view.
            get { return new Command(Close); }
        }

        /// <summary>
        /// True only when the active source has something chosen: at least one id for devices or
        /// commissionings, or a non-null project.
        /// </summary>
        public bool CanSend
        {
            get
            {
                switch (ReportSourceType)
                {
                    case CommissioningsReportSourceType.FromDevices:
                        return CommissioningReport.ListOfDeviceIds.Count > 0;
                    case CommissioningsReportSourceType.FromProject:
                        return CommissioningReport.Project != null;
                    case CommissioningsReportSourceType.FromCommissionings:
                        return CommissioningReport.ListOfCommissioningIds.Count > 0;
                    default:
                        return false;
                }
            }
        }

        public ICommand SelectFromSourceCommand
        {
            get
            {
                return _selectFromSourceCommand ??
                       (_selectFromSourceCommand = new Command(async () => { await Select(); }));
            }
        }

        /// <summary>
        /// Dispatches to the picker for the current source; other enum values do nothing.
        /// </summary>
        private async Task Select()
        {
            switch (ReportSourceType)
            {
                case CommissioningsReportSourceType.FromDevices:
                    await SelectDevicesAsync();
                    break;

                case CommissioningsReportSourceType.FromProject:
                    await SelectProjectAsync();
                    break;

                case CommissioningsReportSourceType.FromCommissionings:
                    await SelectCommissioningsAsync();
                    break;
            }
        }

        public ICommand SendReportCommand
        {
            get { return _sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync)); }
        }

        /// <summary>
        /// Bound through a Command, so it is async void and handles its own exceptions. The loading
        /// dialog is hidden on both the success and the error path.
        /// </summary>
        private async void SendReportAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                var project = CommissioningReport.Project;

                // For a project source whose device list is still null, the devices are loaded
                // first so the HTML builder can include them.
                if (project?.Devices == null && CommissioningReport.CommissioningsReportSourceType == CommissioningsReportSourceType.FromProject)
                {
                    await _projectDataStore.LoadDevicesAsync(project);
                }

                var reportHtmlText = ReportUtilities.GetHtmlPage(CommissioningReport);

                // A null or empty page skips sharing without any message, but still hides the
                // loading dialog.
                if (!string.IsNullOrEmpty(reportHtmlText))
                {
                    // The file name carries the local time to the second, so two sends within the
                    // same second produce the same name.
                    await _shareService.ShareHtmlPageAsync(reportHtmlText,
                        $"CommissioningReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                _userDialogs.HideLoading();
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "SendReportAsync");

                _userDialogs.HideLoading();
                _userDialogs.ShowError(exception.Message, 2000);
            }
        }

        public ICommand SelectSourceTypeCommand
        {
            get { return _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType)); }
        }

        /// <summary>
        /// Returns without showing anything while the device count is 0, which includes the time
        /// before Loaded has finished.
        /// </summary>
        private void SelectSourceType()
        {
            if (_devicesNumber == 0)
            {
                return;
            }

            var options = new List<ActionSheetOption>();
            // The option label comes from the same converter used elsewhere to turn a source type
            // into display text.
            var cvt = new CommissioningReportSourceTypeToNameConverter();

            options.Add(new ActionSheetOption(
                                      cvt.Convert(CommissioningsReportSourceType.FromCommissionings, null, null, null).ToString(),
                                      OnFromCommissioningsSelected));

            ActionSheetConfig config = new ActionSheetConfig
            {
                Options = options
            };

            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Opens the picker only when the report has no commissioning ids yet. If the picker is
        /// later confirmed, OnOkSelectCommissionings raises SelectionText and CanSend again.
        /// </summary>
        private async void OnFromCommissioningsSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromCommissionings;

            if (CommissioningReport.ListOfCommissioningIds == null)
            {
                await SelectCommissioningsAsync();
            }

            RaisePropertyChanged(() => SelectFromSource);
            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        /// <summary>
        /// Same pattern as the commissionings handler: switch the source, prompt only if no project
        /// is set, then refresh the dependent bindings.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromProject;

            if (CommissioningReport.Project == null)
            {
                await SelectProjectAsync();
            }

            RaisePropertyChanged(() => SelectFromSource);
            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        /// <summary>
        /// Same pattern for devices; the picker opens only when ListOfDeviceIds is null.
        /// </summary>
        private async void OnFromDevicesSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromDevices;

            if (CommissioningReport.ListOfDeviceIds == null)
            {
                await SelectDevicesAsync();
            }

            RaisePropertyChanged(() => SelectFromSource);
            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        public ICommand SelectCommissioningsCommand
        {
            get
            {
                return _selectCommissioningsCommand ??
                       (_selectCommissioningsCommand = new Command(async () => { await SelectCommissioningsAsync(); }));
            }
        }

        /// <summary>
        /// Loads the commissionings once and opens a multi-select picker.
        /// </summary>
        private async Task SelectCommissioningsAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                // Loaded once; later calls reuse the same list.
                _commissionings = _commissionings ?? await _commissioningDataStore.LoadAllAsync();

                // Existing ids are copied with ToList so the picker edits a separate list. With no
                // ids, every loaded commissioning is preselected, so a null id list and 4 loaded
                // entries start with all 4 checked.
                _selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(false)
                {
                    Commissionings = _commissionings,
                    SelectedCommissionings = CommissioningReport.ListOfCommissioningIds?.ToList() ?? _commissionings.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectCommissionings
                };

                // Hidden before navigating so the spinner does not sit over the picker.
                _userDialogs.HideLoading();

                ShowViewModel<SelectCommissioningsViewModel>(_selectComissioningsViewModelParameter);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "SelectCommissioningsAsync");

                _userDialogs.HideLoading();
                _userDialogs.ShowError(exception.Message, 2000);
            }
        }

        /// <summary>
        /// Rebuilds the report from the picker's choice: the ids, the matching commissioning
        /// objects, and the DeviceInfo of each selected commissioning.
        /// </summary>
        private void OnOkSelectCommissionings()
        {
            var commissionings = _selectComissioningsViewModelParameter.Commissionings;
            var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;

            // The picker's own list is assigned, so the report and the parameter share one list
            // instance.
            CommissioningReport.ListOfCommissioningIds = selectedCommissionings;
            CommissioningReport.ListOfCommissionings = commissionings
                                                            .Where(c => selectedCommissionings.Contains(c.Id))
                                                            .ToList();

            // There is one entry per selected commissioning, so a device with two selected
            // commissionings appears twice.
            CommissioningReport.ListOfDevice = commissionings
                                                .Where(c => selectedCommissionings.Contains(c.Id))
                                                .Select(commissioning => commissioning.DeviceInfo)
                                                .ToList();

            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        public ICommand SelectDevicesCommand
        {
            get
            {
                return _selectDevicesCommand ??
                       (_selectDevicesCommand = new Command(async () => { await SelectDevicesAsync(); }));
            }
        }

        /// <summary>
        /// Mirrors SelectCommissioningsAsync for devices. It caches the device list, preselects the
        /// current ids or all devices, and opens the device picker.
        /// </summary>
        private async Task SelectDevicesAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _devices = _devices ?? await _deviceDataStore.LoadAllAsync();

                _selectDeviceViewModelParameter = new SelectDeviceViewModel.Parameter(false)
                {
                    Devices = _devices,
                    SelectedDevices = CommissioningReport.ListOfDeviceIds?.ToList() ?? _devices.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectDevice
                };

                _userDialogs.HideLoading();

                ShowViewModel<SelectDeviceViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "SelectDevicesAsync");

                _userDialogs.HideLoading();
                _userDialogs.ShowError(exception.Message, 2000);
            }
        }

        /// <summary>
        /// After storing the chosen ids and devices, it queries the commissionings for those device
        /// ids. The dependent properties are raised only after that load finishes.
        /// </summary>
        private async void OnOkSelectDevice()
        {
            var selectedDevices = _selectDeviceViewModelParameter.SelectedDevices;

            CommissioningReport.ListOfDeviceIds = selectedDevices;

            CommissioningReport.ListOfDevice = _selectDeviceViewModelParameter.Devices
                                            .Where(d => selectedDevices.Contains(d.Id))
                                            .ToList();

            var filter = new Filter() {DeviceIds = selectedDevices};
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);

            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        /// <summary>
        /// A store failure is logged and turned into an empty list, so the report ends up with no
        /// commissionings rather than an error dialog.
        /// </summary>
        private async Task<List<Commissioning>> LoadDeviceCommissioningsAsync(Filter filter)
        {
            try
            {
                return await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "LoadDeviceCommissioningsAsync");

                return new List<Commissioning>();
            }
        }

        public ICommand SelectProjectCommand
        {
            get { return _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => { await SelectProjectAsync(); })); }
        }

        /// <summary>
        /// Opens a single-selection project picker.
        /// </summary>
        private async Task SelectProjectAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _projects = _projects ?? await _projectDataStore.LoadAllAsync();

                // With no project set, the first loaded project becomes the default before the
                // picker opens, so it appears preselected.
                if (CommissioningReport.Project == null)
                {
                    CommissioningReport.Project = _projects[0];
                }

                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<int>() { CommissioningReport.Project.Id }
                };

                _userDialogs.HideLoading();

                ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "SelectProjectAsync");

                _userDialogs.HideLoading();
                _userDialogs.ShowError(exception.Message, 2000);
            }
        }

        /// <summary>
        /// An empty selection clears the project. Otherwise only the first selected id counts, and
        /// the project is replaced only when that id differs from the current one.
        /// </summary>
        private async void OnOkSelectProject()
        {
            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;

            if (selectedProjects.Count == 0)
            {
                CommissioningReport.Project = null;
            }

            else if (CommissioningReport.Project?.Id != selectedProjects[0])
            {
                // First looks the id up in the cached _projects list that fed the picker.
                CommissioningReport.Project = _projects.First(x => x.Id == selectedProjects[0]);
            }

            // The filter receives the whole selected id list, including when it is empty.
            var filter = new Filter() {ProjectIds = selectedProjects};
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);

            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        /// <summary>
        /// Each new Parameter creates a fresh report. The property is get-only, so the view model
        /// always edits that single instance.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                CommissioningReport = new CommissioningReport();
            }

            public CommissioningReport CommissioningReport { get; }
        }
    }
}
