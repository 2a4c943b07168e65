/*
 * Lists the devices of one project and lets the user add or remove them in memory only, with
 * nothing written to the data store here. Devices already in the project become rows. Devices with
 * no project are loaded once into _unpairedDevices and form the pool offered when adding. Adding
 * moves chosen devices from the pool into Project.Devices and the list, and removing moves them
 * back. Both set HasChanges on the Parameter. Row clicks open a read-only device info screen when
 * the parameter allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class ProjectDevicesListViewModel : ListBaseViewModel<DeviceItemViewModel>
	{
		#region Private Variables

		private readonly IKnownDeviceDataStore _deviceDataStore;

		private SelectDeviceViewModel.Parameter _selectDeviceViewModelParameter;
		private List<DeviceInfo> _unpairedDevices;

		private ICommand _addDevicesCommand;

		#endregion

		#region Constructors

		public ProjectDevicesListViewModel(
			IUserDialogs userDialogs,
			IKnownDeviceDataStore deviceDataStore) : base(userDialogs)
		{
			Title = AppResources.Devices;
			Sortby = SortBy.Time;
			_deviceDataStore = deviceDataStore;
			Items = new System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel>();
		}

		#endregion

		protected override async Task<List<DeviceItemViewModel>> LoadAllFromDataStoreAsync()
		{
			// The pool is fetched only on the first load, so later reloads keep the adds and
			// removes already made in memory.
			if (_unpairedDevices == null)
				_unpairedDevices = await _deviceDataStore.LoadDevicesWithNoProjectAsync();
			var deviceslist = ClassParameter.Project.Devices;
			if(deviceslist != null && deviceslist.Any())
				return (from p in deviceslist
						select new DeviceItemViewModel(p, SelectItemAction, ClickItemAction, IsAddRemoveAllowed)).ToList();
			return new List<DeviceItemViewModel>();
		}

		protected override Func<DeviceItemViewModel, string> ItemSortNameSelector => d => d.Name;
		protected override Func<DeviceItemViewModel, DateTime> ItemSortDateSelector => d => d.DeviceInfo.LastAccess;

		protected override string NoItemsAvailableTxt => AppResources.NoDevicesAvailable;
		protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoDevicesAvailableForThisFilter;

		public ICommand AddDevicesCommand => _addDevicesCommand ?? (_addDevicesCommand = new Command(AddDevices));

		private void AddDevices()
		{
			try
			{
				_selectDeviceViewModelParameter = new SelectDeviceViewModel.Parameter(true)
				{
					Devices = _unpairedDevices != null && Items != null
						? _unpairedDevices.Where(i1 => Items.All(i2 => i2.DeviceInfo.Id != i1.Id)).ToList()
						: new List<DeviceInfo>(),
					AllowMultipleSelection = true,
					OnOk = OnAddedDevices
				};

				// The picker is shown as a modal and gets its parameter passed directly.
				this.ShowModalViewModel<SelectDeviceViewModel>(_selectDeviceViewModelParameter);
			}
			catch (Exception ex)
			{
				Track.TrackWarning(ex, GetType().Name, nameof(AddDevices));
			}
		}

		private void OnAddedDevices()
		{
			var devicesIds = _selectDeviceViewModelParameter.SelectedDevices;
			// A null or empty selection changes nothing.
			if (devicesIds == null || !devicesIds.Any())
				return;

			var pairedDevices = _unpairedDevices
				.Where(d => devicesIds.Contains(d.Id))
				.ToList();
			var project = ClassParameter.Project;
			// The project's list is created on the first add and appended to after that.
			if (project.Devices == null)
				project.Devices = new List<DeviceInfo>(pairedDevices);
			else
				project.Devices.AddRange(pairedDevices);


			// Each chosen device becomes a selectable row and leaves the pool, so it is not
			// offered again.
			foreach (var deviceInfo in pairedDevices)
			{
				AllItems.Add(new DeviceItemViewModel(deviceInfo, SelectItemAction, ClickItemAction, true));
				_unpairedDevices.Remove(deviceInfo);
			}
			
			ClassParameter.HasChanges = true;
			RefreshList();
		}

		public new Parameter ClassParameter => (Parameter) base.ClassParameter;

		protected override void ClickItemAction(ListItemViewModel selItemViewModel)
		{
			// Clicks do nothing when viewing is turned off. The cast below expects every row to be
			// a DeviceItemViewModel.
			if (!ClassParameter.IsViewingDeviceInfoAllowed)
				return;

			var deviceItemViewModel = (DeviceItemViewModel) selItemViewModel;
			var parameter = new DeviceInfoViewModel.Parameter(false)
			{
				DeviceInfo = deviceItemViewModel.DeviceInfo,
				Title = AppResources.DeviceInfo,
				IsReadOnly = true
			};

			this.ShowViewModel<DeviceInfoViewModel>(parameter);
		}

		public bool IsAddRemoveAllowed => ClassParameter.IsAddRemoveAllowed;

		/// <summary>
		/// Only memory changes: the device leaves the project, goes back to the pool for the next
		/// add, and the task completes at once.
		/// </summary>
		protected override Task RemoveItemFromDataStoreAsync(DeviceItemViewModel item)
		{
			var deviceInfo = item.DeviceInfo;
			ClassParameter.Project.Devices.Remove(deviceInfo);
			ClassParameter.HasChanges = true;
			_unpairedDevices.Add(deviceInfo);
			return Task.FromResult(true);
		}

		#region Nested type: Parameter

		// ReSharper disable once MemberHidesStaticFromOuterClass
		public class Parameter : BaseViewModelParameter
		{
			public Parameter(Project project, bool isModal) : base(isModal)
			{
				Project = project;
				// Viewing device info defaults to on, while IsAddRemoveAllowed and HasChanges
				// start false.
				IsViewingDeviceInfoAllowed = true;
			}

			public bool IsAddRemoveAllowed { get; set; }
			public bool IsViewingDeviceInfoAllowed { get; set; }
			public bool HasChanges { get; set; }
			public Project Project { get; }
		}

		#endregion
	}
}
