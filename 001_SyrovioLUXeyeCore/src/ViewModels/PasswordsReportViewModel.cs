/*
 * Edits and sends a password report held in the Parameter cast out of ClassParameter. Name,
 * Description, source type and the two password flags write straight through to that
 * PasswordReport. The user picks a source (a project or a set of devices) from an action sheet.
 * The matching list is loaded once and cached in a field, and a picker screen is opened by storing
 * its parameter in MemoryCache under the picker's type name before ShowViewModel. The picker calls
 * OnOk back, which copies the choice into the report and raises SelectionText and CanSend.
 * SendReport loads project devices when needed, builds an HTML page with ReportUtilities and hands
 * it to the share service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class PasswordsReportViewModel : ConnectionBaseViewModel
	{
		#region Private members

		/// <summary>
		/// Limits applied after GetOnlyAsciiSuportedString; longer input is cut to its first 64
		/// (name) or 256 (description) characters.
		/// </summary>
		private const int MaxNameSize = 64;
		private const int MaxDescriptionSize = 256;

		private readonly IUserDialogs _userDialogs;
		private readonly IProjectDataStore _projectDataStore;
		private readonly IKnownDeviceDataStore _deviceDataStore;
		private readonly IShareService _shareService;

		/// <summary>
		/// Kept so the OnOk callbacks can read back what was chosen on the picker screen.
		/// </summary>
		private SelectDeviceViewModel.Parameter _selectDeviceViewModelParameter;
		private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
		/// <summary>
		/// Filled on first use by the select methods and then reused; _devices also gives the total
		/// that SelectionText compares against for the All label.
		/// </summary>
		private List<DeviceInfo> _devices;
		private List<Project> _projects;
		/// <summary>
		/// Set by Loaded; SelectSourceType shows no sheet while the device count is 0, and it
		/// leaves out the project option while the project count is 0.
		/// </summary>
		private int _projectsNumber;
		private int _devicesNumber;

		private ICommand _selectFromSourceCommand;
		private ICommand _sendReportCommand;
		private ICommand _selectSourceTypeCommand;
		private ICommand _selectDevicesCommand;
		private ICommand _selectProjectCommand;

		#endregion

		#region Constructor

		public PasswordsReportViewModel(IUserDialogs userDialogs, IShareService shareService, IProjectDataStore projectDataStore, IKnownDeviceDataStore deviceDataStore)
		{
			_userDialogs = userDialogs;
			_projectDataStore = projectDataStore;
			_deviceDataStore = deviceDataStore;
			_shareService = shareService;
			Title = AppResources.PasswordsReport;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return PasswordReport.Name; }
			set
			{
				// Filter first, then truncate, then compare, so input that cleans to the stored
				// value raises no events; e.g. a 70-character name is cut to 64 characters before
				// the comparison.
				var onlyAsciiSuportedString = value.GetOnlyAsciiSuportedString();
				if (onlyAsciiSuportedString.Length > MaxNameSize)
					onlyAsciiSuportedString = onlyAsciiSuportedString.Substring(0, MaxNameSize);
				if (onlyAsciiSuportedString == PasswordReport.Name)
					return;

				PasswordReport.Name = onlyAsciiSuportedString;
				// IsNameValid and IsOkButtonShown are computed from Name, so they are raised with
				// it to keep bindings current.
				RaisePropertyChanged(nameof(Name));
				RaisePropertyChanged(nameof(IsNameValid));
				RaisePropertyChanged(nameof(IsOkButtonShown));
			}
		}

		public bool IsNameValid => !string.IsNullOrEmpty(Name);

		public string Description
		{
			get { return PasswordReport.Description; }
			set
			{
				var onlyAsciiSuportedString = value.GetOnlyAsciiSuportedString();
				if (onlyAsciiSuportedString.Length > MaxDescriptionSize)
					onlyAsciiSuportedString = onlyAsciiSuportedString.Substring(0, MaxDescriptionSize);
				if (onlyAsciiSuportedString == PasswordReport.Description)
					return;

				PasswordReport.Description = onlyAsciiSuportedString;
				RaisePropertyChanged(nameof(Description));
			}
		}

		public ReportSourceType ReportSourceType
		{
			get { return PasswordReport.ReportSourceType; }
			set
			{
				if (PasswordReport.ReportSourceType == value)
					return;

				PasswordReport.ReportSourceType = value;
				// SelectFromSource, SelectionText and CanSend depend on this value but are raised
				// by OnFromProjectSelected and OnFromDevicesSelected, not here.
				RaisePropertyChanged(nameof(ReportSourceType));
			}
		}

		public bool IsUserPasswordIncluded
		{
			get { return PasswordReport.IsUserPasswordIncluded; }
			set
			{
				if (PasswordReport.IsUserPasswordIncluded == value)
					return;

				PasswordReport.IsUserPasswordIncluded = value;
				RaisePropertyChanged(nameof(IsUserPasswordIncluded));
			}
		}

		public bool IsAdminPasswordIncluded
		{
			get { return PasswordReport.IsAdminPasswordIncluded; }
			set
			{
				if (PasswordReport.IsAdminPasswordIncluded == value)
					return;

				PasswordReport.IsAdminPasswordIncluded = value;
				RaisePropertyChanged(nameof(IsAdminPasswordIncluded));
			}
		}

		public bool IsOkButtonShown => IsNameValid;

		public string SelectFromSource
		{
			get
			{
				// Any source value other than the two handled ones gives an empty label.
				switch (ReportSourceType)
				{
					case ReportSourceType.FromProject:
						return AppResources.Project;
					case ReportSourceType.FromDevices:
						return AppResources.SelectedDevices;
				}
				return string.Empty;
			}
		}

		public string SelectionText
		{
			get
			{
				switch (ReportSourceType)
				{
					case ReportSourceType.FromProject:
					{
						var project = PasswordReport.Project;
						return project != null ? project.Name : string.Empty;
					}
					case ReportSourceType.FromDevices:
					{
						// Shows "0" when nothing is chosen, the All text when the count equals the
						// number of loaded devices, and otherwise the count; e.g. 3 of 5 devices
						// shows "3".
						var listOfDeviceIds = PasswordReport.ListOfDeviceIds;
						if (listOfDeviceIds == null || listOfDeviceIds.Count == 0)
							return 0.ToString();
						if (listOfDeviceIds.Count == _devices.Count)
							return AppResources.All;
						return listOfDeviceIds.Count.ToString();
					}

				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Casts ClassParameter on every read, so it must hold a PasswordsReportViewModel.Parameter
		/// before any report property is used.
		/// </summary>
		public PasswordReport PasswordReport => ((Parameter) ClassParameter).PasswordReport;

		#endregion

		/// <summary>
		/// The counts are set only after both awaits finish; until then they stay 0, and
		/// SelectSourceType returns without showing anything.
		/// </summary>
		public override async void Loaded()
		{
			base.Loaded();
			_projectsNumber = await _projectDataStore.CountAllAsync();
			_devicesNumber = await _deviceDataStore.CountAllAsync();
		}

		/// <summary>
		/// A new Command is created on each read of this property.
		/// </summary>
		public ICommand OkCommand => new Command(Close);


		public bool CanSend
		{
			get
			{
				var report = PasswordReport;
				// Sending needs a project for the project source or at least one device id for the
				// devices source; any other source cannot send.
				switch (ReportSourceType)
				{
					case ReportSourceType.FromProject:
						return report.Project != null;
					case ReportSourceType.FromDevices:
						return report.ListOfDeviceIds != null && report.ListOfDeviceIds.Count > 0;
				}
				return false;
			}
		}

		#region Command SelectFromSourceCommand

		/// <summary>
		/// Created on first read and reused after that.
		/// </summary>
		public ICommand SelectFromSourceCommand => _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => await SelectAsync()));

		private Task SelectAsync()
		{
			switch (ReportSourceType)
			{
				case ReportSourceType.FromProject:
					return SelectProjectAsync();
				case ReportSourceType.FromDevices:
					return SelectDevicesAsync();
			}
			// Reached only for a source type other than the two handled ones.
			throw new InvalidOperationException("Invalid ReportSourceType value");
		}

		#endregion

		#region Command SendReportCommand

		public ICommand SendReportCommand => _sendReportCommand ?? (_sendReportCommand = new Command(SendReport));

		private async void SendReport()
		{
			try
			{
				_userDialogs.ShowLoading(AppResources.PleaseWait);
				var passwordReport = PasswordReport;
				// For a project source whose devices are still null, they are loaded into the
				// project first so the report builder sees them.
				if (passwordReport.ReportSourceType == ReportSourceType.FromProject && passwordReport.Project.Devices == null)
					await _projectDataStore.LoadDevicesAsync(passwordReport.Project);
				var htmlPage = ReportUtilities.GetHtmlPage(passwordReport);
				// An empty page is not shared, but the loading indicator is still hidden.
				if (!string.IsNullOrEmpty(htmlPage))
				{
					await _shareService.ShareHtmlPageAsync(htmlPage, $"PasswordReport-{DateTime.Now:yyyyMMddHHmmss}.html");
				}
				_userDialogs.HideLoading();
			}
			catch (Exception ex)
			{
				// Any failure is logged, the indicator hidden, and the message shown for 2000 ms.
				Track.TrackWarning(ex, GetType().Name, nameof(SendReport));
				_userDialogs.HideLoading();
				_userDialogs.ShowError(ex.Message, 2000);
			}
		}

		#endregion

		#region Command SelectSourceTypeCommand

		public ICommand SelectSourceTypeCommand => _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));

		private void SelectSourceType()
		{
			if (_devicesNumber == 0)
				return;
			var options = new List<ActionSheetOption>();
			var reportSourceTypeToNameConverter = new ReportSourceTypeToNameConverter();
			// The project option appears only when at least one project exists; the devices option
			// is always added.
			if (_projectsNumber > 0)
				options.Add(new ActionSheetOption(reportSourceTypeToNameConverter.Convert(ReportSourceType.FromProject, null, null, null).ToString(), OnFromProjectSelected));
			options.Add(new ActionSheetOption(reportSourceTypeToNameConverter.Convert(ReportSourceType.FromDevices, null, null, null).ToString(), OnFromDevicesSelected));
			var config = new ActionSheetConfig
			{
				Options = options
			};
			_userDialogs.ActionSheet(config);
		}

		private async void OnFromProjectSelected()
		{
			ReportSourceType = ReportSourceType.FromProject;
			// Opens the project picker only when no project is chosen yet; an earlier choice is
			// kept.
			if (PasswordReport.Project == null)
			await SelectProjectAsync();
			RaisePropertyChanged(nameof(SelectFromSource));
			RaisePropertyChanged(nameof(SelectionText));
			RaisePropertyChanged(nameof(CanSend));
		}

		private async void OnFromDevicesSelected()
		{
			ReportSourceType = ReportSourceType.FromDevices;
			// A null list means devices were never picked; an empty list from an earlier pick does
			// not reopen the picker.
			if (PasswordReport.ListOfDeviceIds == null)
				await SelectDevicesAsync();
			RaisePropertyChanged(nameof(SelectFromSource));
			RaisePropertyChanged(nameof(SelectionText));
			RaisePropertyChanged(nameof(CanSend));
		}

		#endregion

		#region Command SelectDevicesCommand

		public ICommand SelectDevicesCommand => _selectDevicesCommand ?? (_selectDevicesCommand = new Command(async () => await SelectDevicesAsync()));

		private async Task SelectDevicesAsync()
		{
			try
			{
				_userDialogs.ShowLoading(AppResources.PleaseWait);
				if (_devices == null)
					_devices = await _deviceDataStore.LoadAllAsync();
				var listOfDeviceIds = PasswordReport.ListOfDeviceIds;

				// With no stored ids, every loaded device starts selected; otherwise the picker
				// gets a copy of the stored ids made by ToList, not the report's own list.
				_selectDeviceViewModelParameter = new SelectDeviceViewModel.Parameter(false)
				{
					OnOk = OnOkSelectDevice,
					Devices = _devices,
					SelectedDevices = listOfDeviceIds != null?listOfDeviceIds.ToList() : _devices.Select(d => d.Id).ToList()
				};

				_userDialogs.HideLoading();

				// The picker reads its parameter from MemoryCache under its type name, so this
				// entry is set before ShowViewModel.
				MemoryCache[typeof(SelectDeviceViewModel).Name] = _selectDeviceViewModelParameter;
				this.ShowViewModel<SelectDeviceViewModel>();
			}
			catch (Exception ex)
			{
				Track.TrackWarning(ex, GetType().Name, nameof(SelectDevicesAsync));
				_userDialogs.HideLoading();
				_userDialogs.ShowError(ex.Message, 2000);
			}

		}

		private void OnOkSelectDevice()
		{
			// The ids are stored as chosen, and ListOfDevice is rebuilt from the offered devices
			// whose Id is among them, in the order of Devices.
			var selectedDevices = _selectDeviceViewModelParameter.SelectedDevices;
			var report = PasswordReport;
			report.ListOfDeviceIds = selectedDevices;
			report.ListOfDevice = (from d in _selectDeviceViewModelParameter.Devices where selectedDevices.Contains(d.Id) select d).ToList();
			RaisePropertyChanged(nameof(SelectionText));
			RaisePropertyChanged(nameof(CanSend));
		}

		#endregion

		#region Command SelectProjectCommand

		public ICommand SelectProjectCommand => _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));

		private async Task SelectProjectAsync()
		{
			try
			{
				_userDialogs.ShowLoading(AppResources.PleaseWait);
				if (_projects == null)
					_projects = await _projectDataStore.LoadAllAsync();
				var report = PasswordReport;
				// With no project chosen, the first loaded project is taken and shown as the
				// current selection.
				if (report.Project == null)
					report.Project = _projects[0];
				_selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
				{
					Projects = _projects,
					OnOk = OnOkSelectProject,
					AllowMultipleSelection = false,
					SelectedProjects = new List<int> { report.Project.Id }
				};

				_userDialogs.HideLoading();

				MemoryCache[typeof(SelectProjectViewModel).Name] = _selectProjectViewModelParameter;
				this.ShowViewModel<SelectProjectViewModel>();
			}
			catch (Exception ex)
			{
				Track.TrackWarning(ex, GetType().Name, nameof(SelectProjectAsync));
				_userDialogs.HideLoading();
				_userDialogs.ShowError(ex.Message, 2000);
			}
		}

		private void OnOkSelectProject()
		{
			var report = PasswordReport;
			var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;
			// An empty selection clears the project, so CanSend turns false. Otherwise only the
			// first id counts, and the project is looked up in _projects only when it differs from
			// the current one.
			if (selectedProjects.Count == 0)
			{
				report.Project = null;
			}
			else if (report.Project == null || report.Project.Id != selectedProjects[0])
			{
				report.Project = _projects.First(x => x.Id == selectedProjects[0]);
			}

			RaisePropertyChanged(nameof(SelectionText));
			RaisePropertyChanged(nameof(CanSend));
		}

		#endregion

		#region Nested type: Parameter

		// ReSharper disable once MemberHidesStaticFromOuterClass
		public class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{
				// Each Parameter starts with a new empty report that the view-model then edits in
				// place.
				PasswordReport = new PasswordReport();
			}

			public PasswordReport PasswordReport { get; }
		}

		#endregion
	}
}
