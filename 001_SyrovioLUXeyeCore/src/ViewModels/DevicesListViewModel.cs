/*
 * Shows the stored devices as a sortable, selectable list built on ListBaseViewModel.
 * LoadAllFromDataStoreAsync wraps each device record from IKnownDeviceDataStore in a
 * DeviceItemViewModel, and the overrides here supply the sort keys, the empty-list texts, removal
 * and sharing. Tapping an item opens a read-only device info screen. The report command and its
 * context-menu entry both open a status report for the items selected at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class DevicesListViewModel : ListBaseViewModel<DeviceItemViewModel>
    {
        #region Fields

        private readonly IShareService _shareService;
        private readonly IKnownDeviceDataStore _deviceDataStore;

        /// <summary>
        /// Holds the parameter last passed to the report screen and is rebuilt on each report
        /// request.
        /// </summary>
        private DeviceStatusReportViewModel.Parameter _deviceStatusReport;

        #endregion

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand DeviceReportCommand => _deviceReportCommand ?? (_deviceReportCommand = new Command(OnDeviceReportCommand));

        private ICommand _deviceReportCommand;

        #region Constructors

        public DevicesListViewModel(IUserDialogs userDialogs, IShareService shareService, IKnownDeviceDataStore deviceDataStore) : base(userDialogs)
        {
            _deviceDataStore = deviceDataStore;

            _shareService = shareService;
            Title = AppResources.Devices;

            // Starts in time sort mode, which ItemSortDateSelector keys on each device's
            // LastAccess.
            Sortby = SortBy.Time;
            Items = new System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel>();
        }

        #endregion

        #region Properties

        protected override Func<DeviceItemViewModel, string> ItemSortNameSelector
        {
            get { return d => d.Name; }
        }

        protected override Func<DeviceItemViewModel, DateTime> ItemSortDateSelector
        {
            get { return d => d.DeviceInfo.LastAccess; }
        }

        protected override string NoItemsAvailableTxt
        {
            get { return AppResources.NoDevicesAvailable; }
        }

        protected override string NoItemsAvailableForThisFilterTxt
        {
            get { return AppResources.NoDevicesAvailableForThisFilter; }
        }

        #endregion

        #region Methods

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            // The cast holds because LoadAllFromDataStoreAsync only creates DeviceItemViewModel
            // items for this list.
            var itemViewModel = (DeviceItemViewModel)selItemViewModel;

            // The info screen gets the tapped device's record with IsReadOnly set, so this list
            // only opens devices for viewing.
            var p = new DeviceInfoViewModel.Parameter(false)
            {
                DeviceInfo = itemViewModel.DeviceInfo,
                Title = AppResources.DeviceInfo,
                IsReadOnly = true,
            };

            ShowViewModel<DeviceInfoViewModel>(p);
        }

        protected override async Task<List<DeviceItemViewModel>> LoadAllFromDataStoreAsync()
        {
            var deviceInfos = await _deviceDataStore.LoadAllAsync();
            // Each item gets this view model's select and click handlers, which is how taps reach
            // ClickItemAction and the base selection logic.
            return deviceInfos.Select(p => new DeviceItemViewModel(p, SelectItemAction, ClickItemAction, true)).ToList();
        }

        protected override Task RemoveItemFromDataStoreAsync(DeviceItemViewModel item)
        {
            return _deviceDataStore.RemoveAsync(item.DeviceInfo);
        }

        protected override List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            // The base entries come first, and the report option is appended after them.
            base.AddContextMenuActions(actions);

            actions.Add(new ActionSheetOption(AppResources.ReportDeviceStatus, OnDeviceReportCommand));
            return actions;
        }

        private void OnDeviceReportCommand()
        {
            // The nested initializer has no new, so it assigns into the DeviceStatusReport object
            // that the Parameter constructor already created, and that object must be non-null.
            // The id list is a snapshot of the selection at the moment of the call and is empty
            // when nothing is selected.
            _deviceStatusReport = new DeviceStatusReportViewModel.Parameter(false)
            {
                DeviceStatusReport =
                {
                    DeviceStatusReportSourceType = DeviceStatusReportSourceType.FromDevices,
                    ListOfDeviceIds = ListOfSelectedItemViewModels.Select(device => device.DeviceInfo.Id).ToList()
                }
            };

            ShowViewModel<DeviceStatusReportViewModel>(_deviceStatusReport);
        }

        protected override async Task SendSelectedItemsAsync(List<DeviceItemViewModel> selectedItems)
        {
            // Only the underlying device records are handed to the share service, not the item
            // view models.
            var devices = selectedItems.Select(vm => vm.DeviceInfo).ToList();
            await _shareService.ShareControllersAsync(devices);
        }

        #endregion
    }
}
