/*
 * Edits a commissioning filter that is kept in the memory cache, and keeps a "Found x/y results"
 * status in step with it. Start takes the cached Filter or creates and caches a new one, so edits
 * outlive this view model, and Loaded then runs the first count. Each user choice (period, dates,
 * projects, devices, device type) changes Filter and then calls UpdateFilterAsync. That method
 * either counts with dates ignored and rederives MinimumDate/MaximumDate, or counts within the
 * current From/To. Changing projects or device type sets off a chain of resets: the device type
 * clears the device selection, and the device reset puts the period back to All.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.CommissioningFilter
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "MVVM Pattern")]
    public class CommissioningFilterViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Key of the Filter entry in MemoryCache; Start reads and writes the same entry, so a
        /// later instance gets the edited Filter back.
        /// </summary>
        public const string CommissioningFilterCacheKey = "CommissioningFilterCacheKey";

        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownDeviceDataStore _deviceDataStore;
        private readonly IProjectDataStore _projectDataStore;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Kept after the picker opens so OnOkSelectDevice can read SelectedDevices and
        /// IsAllSelected from the same object when OnOk fires.
        /// </summary>
        private SelectDeviceViewModel.Parameter _selectDeviceViewModelParameter;
        private ICommand _resetFilterCommand;
        private ICommand _selectFromCommand;
        private ICommand _selectToCommand;
        private ICommand _selectFromDevicesCommand;
        private ICommand _selectProjectsCommand;
        private ICommand _selectPeriodCommand;
        private ICommand _selectDeviceTypeCommand;
        
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        /// <summary>
        /// Loaded on the first project selection and reused afterwards; no reset here clears it.
        /// </summary>
        private List<Project> _projects;
        private string _devicesStatus;
        private string _resultStatus;
        /// <summary>
        /// Loaded with the current Filter on the first device selection; set to null by the resets
        /// so the next selection reloads it against the changed filter.
        /// </summary>
        private List<DeviceInfo> _devices;

        /// <summary>
        /// Null until Start runs; FirstDateText, the date descriptions and every handler
        /// dereference it.
        /// </summary>
        public Filter Filter { get; set; }

        public CommissioningFilterViewModel(ICommissioningDataStore commissioningDataStore, IKnownDeviceDataStore deviceDataStore, IProjectDataStore projectDataStore, IUserDialogs userDialogs)
        {
            _commissioningDataStore = commissioningDataStore;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _userDialogs = userDialogs;
            Title = AppResources.CommissioningsFilter;
        }
        
        public ICommand ResetFilterCommand
        {
            get
            {
                // Each command is built lazily on first read and the same instance is returned
                // afterwards.
                return _resetFilterCommand ??
                       (_resetFilterCommand = new Command(async () => await ResetFilterAsync()));
            }
        }

        public ICommand SelectFromCommand
        {
            get
            {
                return _selectFromCommand ??
                       (_selectFromCommand = new Command(async () => await SelectFromDateAsync()));
            }
        }

        public ICommand SelectToCommand
        {
            get
            {
                return _selectToCommand ??
                       (_selectToCommand = new Command(async () => await SelectToDateAsync()));
            }
        }

        public ICommand SelectFromDevicesCommand
        {
            get
            {
                return _selectFromDevicesCommand ??
                       (_selectFromDevicesCommand = new Command(async () => await SelectDevicesAsync()));
            }
        }

        public ICommand SelectProjectsCommand
        {
            get
            {
                return _selectProjectsCommand ??
                       (_selectProjectsCommand = new Command(async () => await SelectProjectsAsync()));
            }
        }
        
        public ICommand SelectPeriodCommand
        {
            get
            {
                return _selectPeriodCommand ?? (_selectPeriodCommand = new Command(SelectPeriod));
            }
        }

        public ICommand SelectDeviceTypeCommand
        {
            get
            {
                return _selectDeviceTypeCommand ?? (_selectDeviceTypeCommand = new Command(SelectDeviceType));
            }
        }

        /// <summary>
        /// Shows an action sheet with the three period types, labelled through the converter;
        /// picking one runs SetFilterPeriodTypeAsync with that type.
        /// </summary>
        private void SelectPeriod()
        {
            var converter = new FilterPeriodTypeValueConverter();

            Func<PeriodType, ActionSheetOption> getActionSheetOption = periodType =>
                new ActionSheetOption
                (
                    converter.Convert(periodType, null, null, null).ToString(),
                    async () => await SetFilterPeriodTypeAsync(periodType)
                );

            var config = new ActionSheetConfig
            {
                Options = new List<ActionSheetOption>
                {
                    getActionSheetOption(PeriodType.All),
                    getActionSheetOption(PeriodType.Day),
                    getActionSheetOption(PeriodType.Period)
                }
            };

            _userDialogs.ActionSheet(config);
        }

        public string FirstDateText
        {
            get
            {
                // The first date field reads "from day" in Period mode and "day" otherwise.
                return Filter.PeriodType == PeriodType.Period ? AppResources.FromDay : AppResources.Day;
            }
        }

        /// <summary>
        /// Day and Period both start from the full known range. UpdateFilterAsync stores
        /// MinimumDate at midnight, so in Day mode, if MinimumDate is midnight of day D, To becomes
        /// D 23:59:59. Period spans MinimumDate to MaximumDate. All leaves From/To untouched.
        /// </summary>
        private async Task SetFilterPeriodTypeAsync(PeriodType type)
        {
            Filter.PeriodType = type;
            switch (type)
            {
                case PeriodType.Day:
                    Filter.From = Filter.MinimumDate;
                    Filter.To = Filter.From.Value.Date.AddDays(1).AddSeconds(-1);
                    break;
                case PeriodType.Period:
                    Filter.From = Filter.MinimumDate;
                    Filter.To = Filter.MaximumDate;
                    break;
                case PeriodType.All:
                    // nothing to do
                    break;
            }

            // FirstDateText depends on PeriodType, so its binding is refreshed by hand.
            RaisePropertyChanged("FirstDateText");
            
            // False keeps the date bounds and only recounts within the new From/To.
            await UpdateFilterAsync(false);
        }

        private async Task SelectDevicesAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _devices = _devices ?? await _deviceDataStore.LoadFilteredDevicesAsync(Filter);
                // When DeviceIds is null (no device restriction), every loaded device starts out
                // selected in the picker.
                _selectDeviceViewModelParameter = new SelectDeviceViewModel.Parameter(false)
                {
                    Devices = _devices,
                    SelectedDevices =
                        Filter.DeviceIds == null
                            ? _devices.Select(d => d.Id).ToList()
                            : Filter.DeviceIds.ToList(),
                    OnOk = OnOkSelectDevice
                };

                _userDialogs.HideLoading();
                ShowViewModel<SelectDeviceViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, "SelectDevicesAsync");
                _userDialogs.HideLoading();
                _userDialogs.ShowError(ex.Message, 2000);
            }
        }

        /// <summary>
        /// Async void because it runs as the picker's OnOk callback. DeviceIds goes back to null
        /// only when all devices are picked and no project restriction exists; otherwise the
        /// explicit list is stored.
        /// </summary>
        private async void OnOkSelectDevice()
        {
            Filter.DeviceIds = _selectDeviceViewModelParameter.IsAllSelected && Filter.ProjectIds == null
                ? null
                : _selectDeviceViewModelParameter.SelectedDevices.ToList();

            // True because a different device set can move the earliest and latest commissioning
            // dates.
            await UpdateFilterAsync(true);
        }

        private async Task SelectProjectsAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                _projects = _projects ?? await _projectDataStore.LoadAllAsync();
                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    SelectedProjects =
                        Filter.ProjectIds == null
                            ? _projects.Select(d => d.Id).ToList()
                            : Filter.ProjectIds.ToList()
                };
                
                _userDialogs.HideLoading();
                ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, "SelectProjectsAsync");
                _userDialogs.HideLoading();
                _userDialogs.ShowError(ex.Message, 2000);
            }
        }

        /// <summary>
        /// Resets the device type, and through it the devices and the period, whenever the project
        /// selection really changes. That covers a move from no restriction to a partial pick, a
        /// different count, or the same count with a different member. For example, old {1,2} and
        /// new {1,3} have equal counts, but 3 is missing from the old list, so a reset runs. Going
        /// from no restriction to all selected does not reset.
        /// </summary>
        private async void OnOkSelectProject()
        {
            var selectedProjectIds = _selectProjectViewModelParameter.SelectedProjects;
            
            if (Filter.ProjectIds == null)
            {
                if (!_selectProjectViewModelParameter.IsAllSelected)
                    await ResetDeviceTypeFilterAsync();
            }
            else if (Filter.ProjectIds.Count == selectedProjectIds.Count)
            {
                foreach (var projectId in selectedProjectIds)
                {
                    if (!Filter.ProjectIds.Contains(projectId))
                    {
                        await ResetDeviceTypeFilterAsync();
                        break;
                    }
                }
            }
            else
            {
                await ResetDeviceTypeFilterAsync();
            }

            // Picking every project is stored as null, meaning no project restriction.
            Filter.ProjectIds = _selectProjectViewModelParameter.IsAllSelected
                ? null
                : selectedProjectIds.ToList();

            await UpdateFilterAsync(true);
        }

        /// <summary>
        /// Clears the device type and passes on to the device reset.
        /// </summary>
        private async Task ResetDeviceTypeFilterAsync()
        {
            Filter.DeviceType = null;
            await ResetDevicesFilterAsync();
        }

        /// <summary>
        /// Clears the selected devices and the cached device list, then falls back to
        /// PeriodType.All. That fallback itself runs UpdateFilterAsync(false), so the callers then
        /// count a second time.
        /// </summary>
        private async Task ResetDevicesFilterAsync()
        {
            Filter.DeviceIds = null;
            _devices = null;
            await SetFilterPeriodTypeAsync(PeriodType.All);
        }

        /// <summary>
        /// The prompt is bounded by the known range, and the picked date is cut to midnight. In Day
        /// mode To follows as the end of the same day. In Period mode To is moved to the end of
        /// that day only if it would fall before From. In All mode only From changes.
        /// </summary>
        private async Task SelectFromDateAsync()
        {
            var result = await _userDialogs.DatePromptAsync
            (
                new DatePromptConfig
                {
                    SelectedDate = Filter.From,
                    MinimumDate = Filter.MinimumDate,
                    MaximumDate = Filter.MaximumDate
                }
            );
            
            if(result.Ok)
            {
                var selectedDate = result.SelectedDate.Date;
                Filter.From = selectedDate;

                if (Filter.PeriodType == PeriodType.Day)
                {
                    Filter.To = selectedDate.AddDays(1).AddSeconds(-1);
                }

                if (Filter.PeriodType == PeriodType.Period)
                {
                    Filter.To = Filter.To < Filter.From ? selectedDate.AddDays(1).AddSeconds(-1) : Filter.To;
                }

                await UpdateFilterAsync(false);
            }
        }

        /// <summary>
        /// MinimumDate is set to From, so To cannot precede it. The picked day is stored as its
        /// last second, e.g. day D gives D 23:59:59.
        /// </summary>
        private async Task SelectToDateAsync()
        {
            var result = await _userDialogs.DatePromptAsync
            (
                new DatePromptConfig
                {
                    SelectedDate = Filter.To,
                    MinimumDate = Filter.From,
                    MaximumDate = Filter.MaximumDate
                }
            );

            if (result.Ok)
            {
                Filter.To = result.SelectedDate.Date.AddDays(1).AddSeconds(-1);
                await UpdateFilterAsync(false);
            }
        }

        /// <summary>
        /// The "All" entry maps to a null DeviceType, meaning no type restriction.
        /// </summary>
        private void SelectDeviceType()
        {
            var converter = new DeviceTypeToNameConverter();

            Func<EsmxType, string> getDeviceType = deviceType => converter.Convert(deviceType, null, null, null).ToString();
            
            var config = new ActionSheetConfig
            {
                Options = new List<ActionSheetOption>
                {
                    new ActionSheetOption
                    (
                        AppResources.All,
                        async () => await SetFilterDeviceTypeAsync(null)
                    ),
                    new ActionSheetOption
                    (
                        getDeviceType(EsmxType.Dali),
                        async () => await SetFilterDeviceTypeAsync(EsmxType.Dali)
                    ),
                    new ActionSheetOption
                    (
                        getDeviceType(EsmxType.Switch),
                        async () => await SetFilterDeviceTypeAsync(EsmxType.Switch)
                    )
                }
            };

            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Set a new filter value
        /// </summary>
        private async Task SetFilterDeviceTypeAsync(EsmxType? type)
        {
            // A changed type clears the device selection and the period. Choosing the same type
            // again keeps them.
            if (Filter.DeviceType != type)
                await ResetDevicesFilterAsync();

            Filter.DeviceType = type;
            await UpdateFilterAsync(true);
        }

        /// <summary>
        /// The "as" cast yields a null Filter if the cache entry under this key holds some other
        /// type.
        /// </summary>
        public override void Start()
        {
            base.Start();
            if (MemoryCache.ContainsKey(CommissioningFilterCacheKey))
            {
                Filter = MemoryCache[CommissioningFilterCacheKey] as Filter;
            }
            else
            {
                Filter = new Filter();
                MemoryCache[CommissioningFilterCacheKey] = Filter;
            }
        }

        public override async void Loaded()
        {
            base.Loaded();

            try
            {
                _userDialogs.ShowLoading("Loading ...");

                // Date bounds are computed only while MinimumDate is still unknown; later loads
                // reuse them and only recount.
                await UpdateFilterAsync(Filter.MinimumDate == null);

                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert(ex.Message);
                ResultStatus = ex.Message;
            }
        }
        
        /// <summary>
        /// Filter.Reset comes first, then the device cache is dropped because it was loaded for the
        /// old filter. The project cache is kept.
        /// </summary>
        private async Task ResetFilterAsync()
        {
            Filter.Reset();
            _devices = null;
            await UpdateFilterAsync(true);
        }

        /// <summary>
        /// With updateDateIntervals set, it counts matches while ignoring From/To and takes the
        /// min/max commissioning dates. MaximumDate is widened to the end of its day, so a max of D
        /// 14:30 becomes D 23:59:59. Otherwise it counts within the current dates. Any failure is
        /// shown in an alert and also written to ResultStatus.
        /// </summary>
        private async Task UpdateFilterAsync(bool updateDateIntervals)
        {
            // Raised before the await so bindings show the already-changed filter while counting
            // runs.
            RaisePropertyChanged("Filter");

            try
            {
                _userDialogs.ShowLoading("Filtering ...");

                int filtered;
                if (updateDateIntervals)
                {
                    var result = await _commissioningDataStore.CountFilteredCommissioningsWithoutDateAsync(Filter);
                    filtered = result.Count;

                    Filter.MinimumDate = result.MinDate.Date;
                    Filter.MaximumDate = result.MaxDate.Date.AddDays(1).AddSeconds(-1);
                    // The date descriptions derive from MinimumDate/MaximumDate, so they must be
                    // refreshed once those are set.
                    RaisePropertyChanged("Filter");
                    RaisePropertyChanged("FilterFromDateDescription");
                    RaisePropertyChanged("FilterToDateDescription");
                }
                else
                {
                    filtered = await _commissioningDataStore.CountFilteredCommissioningsAsync(Filter);
                }

                // The denominator is the count of all commissionings, with no filter applied.
                var all = await _commissioningDataStore.CountAllAsync();

                _userDialogs.HideLoading();
                ResultStatus = string.Format("Found {0}/{1} results", filtered, all);
            }
            catch (Exception ex)
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert(ex.Message);
                ResultStatus = ex.Message;
            }
        }

        public string DevicesStatus
        {
            get { return _devicesStatus; }
            set
            {
                _devicesStatus = value;
                RaisePropertyChanged("DevicesStatus");
            }
        }

        public string ResultStatus
        {
            get { return _resultStatus; }
            set
            {
                _resultStatus = value;
                RaisePropertyChanged("ResultStatus");
            }
        }

        public string FilterFromDateDescription
        {
            get
            {
                // Empty until the first date-interval update sets MinimumDate; {1:d} formats it as
                // a short date in the current culture.
                return !Filter.MinimumDate.HasValue
                    ? string.Empty
                    : string.Format("{0} {1:d}", AppResources.FilterFromDateDescription, Filter.MinimumDate.Value);
            }
        }

        public string FilterToDateDescription
        {
            get
            {
                return !Filter.MaximumDate.HasValue
                    ? string.Empty
                    : string.Format("{0} {1:d}", AppResources.FilterToDateDescription, Filter.MaximumDate.Value);
            }
        }

    }
}
