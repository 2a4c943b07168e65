/*
 * Shows one device's info from the navigation parameter and lets the user edit its name and
 * description, update its location and open its commissioning history. Edited values live in
 * backing fields seeded in Start and are copied into the DeviceInfo only on save, after which the
 * caller's OnOk runs. To show only this device's commissionings, the shared filter cached under
 * "CommissioningFilterCacheKey" is swapped for a device-only filter before navigating, and Resumed
 * either puts the earlier filter back or removes the entry. Resumed also recounts this device's
 * commissionings each time the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using AppResources = Syrovio.LUXeye.Core.Resources.AppResources;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class DeviceInfoViewModel : ConnectionBaseViewModel
	{
		public class Parameter : BaseViewModelParameter
		{
			public DeviceInfo DeviceInfo { get; set; }

			public Action OnOk { get; set; }

			public string Title { get; set; }

			public bool IsReadOnly { get; set; }

			public Parameter(bool isModal) : base(isModal)
			{
			}
		}

		/// <summary>
		/// Limits applied in the Name and Description setters by cutting off the tail.
		/// </summary>
		private const int MaxNameSize = 16;    
		private const int MaxDescriptionSize = 64;

		private readonly ICommissioningDataStore _commissioningsDataStore;
		private readonly ILocationService _locationService;
	    private readonly IConnectivity _connectivity;
	    private readonly IUserDialogs _userDialogs;

		public DeviceInfoViewModel (ICommissioningDataStore commissioningsDataStore, ILocationService locationService,
                                    IConnectivity connectivity, IUserDialogs userDialogs)
        {
			_commissioningsDataStore = commissioningsDataStore;
			_locationService = locationService;
		    _connectivity = connectivity;
		    _userDialogs = userDialogs;
            Title = AppResources.DeviceInfo;
        }

	    private string _name;
	    public string Name 
        {
	        get => _name;
	        set
	        {
	            // Equal input only re-raises save-button visibility, and the comparison is made
	            // against the raw value, before filtering and truncation.
	            if (value == _name)
	            {
                    RaisePropertyChanged(() => IsSaveButtonVisible);
	                return;
	            }

	            // Example: a 20-character name that survives filtering is cut to its first 16
	            // characters; IsNameValid is raised too, since it depends on the new name.
	            _name = Utils.Utils.GetOnlyAsciiSuportedString(value);
                if (_name.Length > MaxNameSize)
		        {
			        _name = _name.Substring(0, MaxNameSize);
		        }
                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => IsSaveButtonVisible);
                RaisePropertyChanged(() => IsNameValid);
            }
        }

	    private string _description;
        public string Description 
        {
	        get => _description;

	        set
	        {
	            if (value == _description)
	            {
                    RaisePropertyChanged(() => IsSaveButtonVisible);
                    return;
	            }

	            _description = Utils.Utils.GetOnlyAsciiSuportedString(value);
		        if (_description.Length > MaxDescriptionSize)
		        {
			        // The Description getter returns _description, so this cuts the filtered text
			        // to 64 characters.
			        _description = Description.Substring(0, MaxDescriptionSize);
		        }
	            RaisePropertyChanged(() => Description);
	            RaisePropertyChanged(() => IsSaveButtonVisible);
	        }
        }


        /// <summary>
        /// Casts ClassParameter directly, so this page needs its own Parameter type; a different
        /// parameter type throws InvalidCastException.
        /// </summary>
        public DeviceInfo DeviceInfo => ((Parameter) ClassParameter).DeviceInfo;

	    public EsmxType DeviceType => DeviceInfo.Type;

	    public string FwVersion => DeviceInfo.FwVersion;

	    public string UserPassword => DeviceInfo.UserPassword;

	    public string AdminPassword => DeviceInfo.AdminPassword;

	    public bool IsReadOnly => ((Parameter) ClassParameter).IsReadOnly;

	    public bool IsNameValid => !string.IsNullOrEmpty(Name);

	    /// <summary>
	    /// Held as text and filled in by Resumed.
	    /// </summary>
	    public string CommissioningsCount { get; private set; }
        
        public string OriginalDeviceName { get; private set; }

        public string OriginalDeviceDescription { get; private set; }

	    /// <summary>
	    /// Compares against the values captured in Start, so retyping the original text makes it
	    /// false again.
	    /// </summary>
	    public bool HasChanges => OriginalDeviceDescription != Description || OriginalDeviceName != Name;

	    public bool IsSaveButtonVisible => SaveCommand != null && HasChanges && !IsReadOnly;

	    public ICommand SaveCommand => new Command(OnSave);

        public ICommand OpenCommissioningsCommand => new Command(OnOpenCommissionings);

        /// <summary>
        /// Writes into the DeviceInfo object held by the parameter, so the caller sees the new name
        /// and description; the page closes before OnOk runs.
        /// </summary>
        private void OnSave()
        {
	        if (CanSave())
	        {
                DeviceInfo.Name = Name;
                DeviceInfo.Description = Description;
                Close();
                ((Parameter)ClassParameter)?.OnOk?.Invoke();
            }
	        else
	        {
	            _userDialogs.Alert(AppResources.MandatoryFieldsError);    
	        }
        }

	    private bool CanSave()
	    {
	        // Requires a change, an editable page and a non-empty name; otherwise the
	        // mandatory-fields alert is shown.
	        return IsSaveButtonVisible && IsNameValid;
	    }

        private void OnOpenCommissionings()
        {
            string filterCacheKey = "CommissioningFilterCacheKey";
            if (MemoryCache.ContainsKey(filterCacheKey))
            {
                // Keeps the current cached filter to restore in Resumed; a non-Filter entry gives
                // null here, which Resumed treats as nothing to restore.
                _oldFilter = MemoryCache[filterCacheKey] as Filter;
            }

            Filter deviceOnlyFilter = new Filter {DeviceIds = new List<Guid> {DeviceInfo.Id}};

            MemoryCache[filterCacheKey] = deviceOnlyFilter;
            _filterReplaced = true;

            // IsCalledFromDeviceInfo hides the list's filter UI and makes its device-info action
            // return to this page.
            var parameters = new CommissioningsListViewModel.Parameter(false)
            {
                IsCalledFromDeviceInfo = true
            };

            ShowViewModel<CommissioningsListViewModel>(parameters);
        }

	    public bool ShowAddLocation => false;


	    public ICommand UpdateLocationCommand => new Command(UpdateLocationAsync);

	    private async void UpdateLocationAsync()
	    {
	        // Without location access the user gets a toast and nothing changes.
	        if (!_locationService.IsLocationAvailable)
	        {
	            _userDialogs.Toast(AppResources.LocationPermission);
	            return;
	        }

            try
		    {
                // Cancelling the progress dialog cancels this source, whose token is passed to
                // GetLocationAsync.
                var cancelSource = new System.Threading.CancellationTokenSource();

                var progressDialogConfig = new ProgressDialogConfig()
                {
                    AutoShow = true,
                    CancelText = AppResources.Cancel,
                    IsDeterministic = false,
                    MaskType = MaskType.None,
                    Title = AppResources.FindingLocation,
                    OnCancel = cancelSource.Cancel
		        };

                using (_userDialogs.Progress(progressDialogConfig))
		        {  
		            var location = await _locationService.GetLocationAsync(cancelSource.Token);

		            DeviceInfo.Latitude = location.Latitude;
		            DeviceInfo.Longitude = location.Longitude;
		            // The old street address is cleared so Location falls back to coordinates
		            // until a new address is found.
		            DeviceInfo.StreetAddress = null;

		            RaisePropertyChanged(() => Location);

		            // The street address is looked up only while online and stored only when the
		            // lookup reports success; otherwise the coordinates stay shown.
		            if (_connectivity.IsConnected && await _locationService.UpdateStreetAddressAsync(location))
		            {
		                DeviceInfo.StreetAddress = location.StreetAddress;
		                RaisePropertyChanged(() => Location);
		            }
		        }
		    }
		    catch (Exception ex)
		    {
                // Failures are shown with a 2000 ms timeout and tracked as warnings.
                _userDialogs.ShowError(ex.Message, 2000);
                Track.TrackWarning(ex, GetType().Name, nameof(UpdateLocationAsync));
            }
		}
         

		/// <summary>
		/// Falls back in order: a text for no coordinates, then the street address when set, and
		/// otherwise latitude and longitude separated by three spaces.
		/// </summary>
		public string Location
		{
			get
			{
				DeviceInfo deviceInfo = DeviceInfo;
				Location location = deviceInfo.Location;

				if (location == null)
				{
					return AppResources.NotGpsCoordinates;
				}

				if (!string.IsNullOrEmpty(deviceInfo.StreetAddress))
				{
					return deviceInfo.StreetAddress;
				}

				return $"{location.HumanReadableLatitude}   {location.HumanReadableLongitude}";
			}
		}

        public override void Start()
        {
            base.Start();
			DeviceInfo deviceInfo = DeviceInfo;

			// Backing fields are set directly, skipping the setters' filtering, truncation and
			// notifications, so HasChanges starts false.
			OriginalDeviceName = deviceInfo.Name;
	        _name = OriginalDeviceName;

			OriginalDeviceDescription = deviceInfo.Description;
	        _description = OriginalDeviceDescription;
	    }

        private Filter _oldFilter;

        private bool _filterReplaced;

	    public override async void Resumed()
        {
            base.Resumed();

            // After returning from the commissioning list, the filter saved before navigation goes
            // back into the cache. If there was none but the cache was overwritten, the
            // device-only entry is removed so the list creates a fresh filter next time.
            if (_oldFilter != null)
            {
                MemoryCache["CommissioningFilterCacheKey"] = _oldFilter;
            }
            else if (_filterReplaced)
            {
                MemoryCache.Remove("CommissioningFilterCacheKey");
            }
            _filterReplaced = false;

            try
            {  
                // Counted on every resume, so deletions made in the commissioning list show up
                // here; on failure the error is tracked and the previous count stays.
                var f = new Filter { DeviceIds = new List<Guid> { DeviceInfo.Id } };
                CommissioningsCount = (await _commissioningsDataStore.CountFilteredCommissioningsAsync(f)).ToString();
                RaisePropertyChanged(() => CommissioningsCount);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(DeviceInfoViewModel), nameof(Resumed));
            }

        }
    }
}
