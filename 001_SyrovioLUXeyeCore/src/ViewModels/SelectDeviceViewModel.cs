/*
 * Shows devices handed in by the caller as a searchable, sortable tick list, and writes the chosen
 * device ids back into the caller's SelectedDevices list. Start rebuilds the rows from the
 * parameter and pre-ticks known ids. The selection handler then edits that list in place, and OK
 * prunes it, closes the page and runs the callback. Search filters a copy for display, while
 * sorting and selection work on the full _devices collection.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using Models.Device;
    using Utils;
    using Xamarin.Forms;

    #endregion

    public class SelectDeviceViewModel : ConnectionBaseViewModel
    {
        #region Constructors

        public SelectDeviceViewModel()
        {
            Title = Resources.AppResources.SelectDevicesTitle;
            // Starting at Time means the first sort command switches to name order.
            _sortby = SortBy.Time;
            _devices = new ObservableCollection<DeviceItemViewModel>();
        }

        #endregion

        #region Fields

        private ObservableCollection<DeviceItemViewModel> _devices;
        private string _searchText;

        private SortBy _sortby;

        #endregion

        #region Properties

        /// <summary>
        /// With search text set, each read returns a new filtered collection. Matching lower-cases
        /// both sides, so "hal" matches "Main Hall". Changes to that copy never reach _devices.
        /// </summary>
        public ObservableCollection<DeviceItemViewModel> Devices
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return _devices;
                }

                return
                    new ObservableCollection<DeviceItemViewModel>(
                        _devices.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
            private set { _devices = value; }
        }

        /// <summary>
        /// The bar shows while a search is active, or once the list holds 11 or more devices.
        /// </summary>
        public bool ShowSearchBar => !string.IsNullOrEmpty(SearchText) || (Devices != null && Devices.Count > 10);

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // Only Devices is re-raised, and its getter recomputes the filtered view.
                RaisePropertyChanged(() => Devices);
            }
        }

        public string SortIcon => _sortby == SortBy.Name ? "orderedbyname.png" : "orderedbytime.png";

        public ICommand DevicesSorting => new Command(Sort);

        #endregion

        #region Methods

        /// <summary>
        /// The criterion is toggled before sorting, so from Time the first tap sorts by name and
        /// the next by last access.
        /// </summary>
        private void Sort()
        {
            ToggleSortCriteria();

            switch (_sortby)
            {
                case SortBy.Name:
                    Core.Utils.Utils.Sort(_devices, p => p.Name, false);
                    break;
                case SortBy.Time:
                    Core.Utils.Utils.Sort(_devices, p => p.DeviceInfo.LastAccess, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(() => Devices);
            RaisePropertyChanged(() => SortIcon);
        }

        private void ToggleSortCriteria()
        {
            _sortby = _sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
        }

        #endregion

        #region View Model Parameter

        public Parameter ClassParameter => (Parameter)base.ClassParameter;

        #endregion

        #region Events Handler

        public override void Start()
        {
            base.Start();

            // Replaces the collection made in the constructor, so rows from an earlier start are
            // dropped before rebuilding.
            Devices = new ObservableCollection<DeviceItemViewModel>();

            if (ClassParameter.Devices.Count > 0)
            {
                foreach (DeviceInfo deviceInfo in ClassParameter.Devices)
                {
                    DeviceItemViewModel deviceVm = new DeviceItemViewModel(deviceInfo, SelectItemAction, null, true);

                    _devices.Add(deviceVm);

                    if (ClassParameter.SelectedDevices.Contains(deviceInfo.Id))
                    {
                        deviceVm.SetSelected(true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the device id when its row is ticked and removes it when unticked. With
        /// AllowMultipleSelection false and an id already stored, ticking another row unticks the
        /// other ticked rows and clears the list first. So [A] followed by ticking B gives [B].
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            Debug.Assert(ClassParameter.SelectedDevices != null, "Need to provide SelectedDevices");

            List<Guid> selItems = ClassParameter.SelectedDevices;
            DeviceItemViewModel deviceVm = (DeviceItemViewModel)listItemViewModel;
            Guid deviceId = deviceVm.DeviceInfo.Id;

            if (deviceVm.IsSelected)
            {
                if (!ClassParameter.AllowMultipleSelection && selItems.Count > 0)
                {
                    // This iterates _devices, not the filtered Devices, so rows hidden by the
                    // search are unticked too.
                    foreach (DeviceItemViewModel otherDeviceVm in _devices.Where(x => x.IsSelected))
                    {
                        if (deviceVm != otherDeviceVm)
                        {
                            otherDeviceVm.SetSelected(false);
                        }
                    }

                    selItems.Clear();
                }

                if (!selItems.Contains(deviceId))
                {
                    selItems.Add(deviceId);
                }
            }
            else
            {
                selItems.Remove(deviceId);
            }
        }
        #endregion

        /// <summary>
        /// False when no parameter has been set.
        /// </summary>
        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;
        #region Commands

        public ICommand OkCommand => new Command(OnOk);

        #endregion

        #region Commands Handler

        private void OnOk()
        {
            // A tap that unticks a row runs no select action, so unticked rows leave here.
            ClassParameter?.SelectedDevices.RemoveAll(id => _devices.Any(d => d.DeviceInfo.Id == id && !d.IsSelected));
            // The page is closed before the callback runs, and the callback is skipped when it is
            // unset.
            Cancel();
            ClassParameter?.OnOk?.Invoke();
        }

        #endregion
        #region Nested Types

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
                Devices = new List<DeviceInfo>();
                SelectedDevices = new List<Guid>();
                AllowMultipleSelection = true;
            }

            #region Properties

            public List<DeviceInfo> Devices { get; set; }

            public List<Guid> SelectedDevices { get; set; }

            public Action OnOk { get; set; }

            /// <summary>
            /// Settable here, so a caller can switch the handler into single-selection mode.
            /// </summary>
            public bool AllowMultipleSelection { get; set; }

            /// <summary>
            /// Compares counts only: 3 devices and 3 stored ids gives true.
            /// </summary>
            public bool IsAllSelected => Devices.Count == SelectedDevices.Count;

            #endregion
        }

        private enum SortBy
        {
            Name,
            Time
        }

        #endregion
    }
}
