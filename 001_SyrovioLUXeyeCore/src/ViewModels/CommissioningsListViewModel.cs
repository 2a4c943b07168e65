/*
 * Shows the stored commissionings as a list, loading them through the commissioning data store
 * with a Filter object that is shared through MemoryCache under "CommissioningFilterCacheKey".
 * Start picks up or creates that shared filter. Resumed, a device-disconnect event and a filter
 * reset all go through RefreshCommissionings, which calls the base Loaded and re-raises
 * IsFilterSet. Tapping an item shows an action sheet that opens read-only device info, the
 * device's notification list or its configuration. When the list is opened from device info, the
 * filter UI is hidden and the device-info action returns to that page instead of opening a new
 * one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Forms.Presenter.Core.Attributes;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.CommissioningFilter;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class CommissioningsListViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        private readonly ICommissioningDataStore _commissioningDataStore;
        private ICommand _resetFilterCommand;
        /// <summary>
        /// Same instance as the cached filter once Start has run; null before that.
        /// </summary>
        private Filter _filter;

        public bool ShowFilterUi { get; set; } = true;

        /// <summary>
        /// The new modifier hides an inherited member named Parameter, so ClassParameter can be
        /// pattern-matched against this type.
        /// </summary>
        public new class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public bool IsCalledFromDeviceInfo { get; set; }

	        /// <summary>
	        /// Defaults to true, but IsSelectable below reads false when no Parameter of this type
	        /// was passed at all.
	        /// </summary>
	        public bool IsSelectable { get; set; } = true;
        }

        public CommissioningsListViewModel(
            IUserDialogs userDialogs,
            ICommissioningDataStore commissioningDataStore) : base(userDialogs)
        {
            _commissioningDataStore = commissioningDataStore;
            Title = AppResources.CommissioningsHistory;
            Items = new ObservableCollection<CommissioningViewModel>();
            // Lists start sorted by time through ItemSortDateSelector, while ItemSortNameSelector
            // supplies the device name for sorting by name.
            Sortby = SortBy.Time;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoCommissioningsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoCommissioningsAvailableForThisFilter;

        protected override Func<CommissioningViewModel, string> ItemSortNameSelector
        {
            get { return p => p.Commissioning.DeviceInfo.Name; }
        }

        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector
        {
            get { return p => p.Date; }
        }

        public ICommand OpenFilterCommand => new Command(OpenFilter);

        private void OpenFilter()
        {
            ShowViewModel<CommissioningFilterViewModel>();
        }

        /// <summary>
        /// _filter is assigned in Start, so before that it is passed as null; each commissioning is
        /// wrapped with this view model's select and click handlers and the current IsSelectable
        /// flag.
        /// </summary>
        protected override async Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            var commissionings = await _commissioningDataStore.LoadFilteredCommissioningsAsync(_filter);
            return commissionings.Select(p => new CommissioningViewModel (p, SelectItemAction, ClickItemAction)
	        {
				IsSelectingAllowed = IsSelectable    
			})
                .ToList();
        }

        public override void Start()
        {
            base.Start();

            // The device info page opens this list after placing a filter for that one device in
            // the cache, so the filter controls are hidden.
            if (ClassParameter is Parameter p && p.IsCalledFromDeviceInfo)
            {
                ShowFilterUi = false;
            }

            // The device passed with the event is ignored, so a disconnect of any device triggers
            // a refresh.
            EventAggregator.Subscribe<DeviceDisconnectedEvent, IDevice>(_ => OnDeviceDisconnected());

            // A cached entry that is not a Filter yields a new Filter that is not written back,
            // while a missing key creates one and stores it. Because Filter is a reference type,
            // changes made through _filter, such as Reset, are seen by every holder of the cached
            // instance.
            if (MemoryCache.ContainsKey("CommissioningFilterCacheKey"))
            {
                _filter = MemoryCache["CommissioningFilterCacheKey"] as Filter ?? new Filter();
            }
            else
            {
                _filter = new Filter();
                MemoryCache["CommissioningFilterCacheKey"] = _filter;
            }
        }

        public override void Resumed()
        {
            base.Resumed();
            RefreshCommissionings();
        }

        private void RefreshCommissionings()
        {
            Loaded();
            // IsFilterSet depends on filter state that may have changed on another page or through
            // a reset, so it is raised on every refresh.
            RaisePropertyChanged(() => IsFilterSet);
        }

        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var commissioningViewModel = (CommissioningViewModel) selItemViewModel;
            // The date part uses the "f" pattern under AppResources.Culture, giving the full date
            // with a short time after the item name.
            var title = commissioningViewModel.Name + " " + commissioningViewModel.Date.ToString("f", AppResources.Culture);
            // Choosing Cancel returns text that matches none of the branches below, so nothing
            // happens.
            var action = await _userDialogs.ActionSheetAsync(
                    title,
                    AppResources.Cancel,
                    null, 
                    null, 
                    new[] {
                    AppResources.DeviceInfo,
                    AppResources.DeviceStatus,
                    AppResources.Configuration});

	        try
			{
                if (action == AppResources.DeviceInfo)
				{
                    // With the filter UI hidden, this list was opened from device info, so instead
                    // of stacking another device page it closes itself and returns there, using
                    // Cancel for a modal presentation and Close otherwise.
                    if (ShowFilterUi)
                    {
						OpenDeviceInfo(commissioningViewModel.Commissioning);
                    }
					else
					{
                        if (ClassParameter.IsModal)
                        {
                            Cancel();
                        }
                        else
                        {
                            Close();
                        }
							    
                    }
                }
				else if (action == AppResources.DeviceStatus)
				{
					OpenNotificationStatus(commissioningViewModel.Commissioning);
				}
			    else if (action == AppResources.Configuration)
			    {
			        OpenConfiguration(commissioningViewModel.Commissioning);
			    }
            }
            catch (Exception ex)
            {
                // Navigation failures are shown with a 2000 ms timeout and also traced.
                _userDialogs.ShowError(ex.Message, 2000);
                Mvx.Trace(ex.Message);
            }
        }

		private void OpenNotificationStatus(Models.App.Commissioning commissioning)
		{
			NotificationInfoViewModel.Parameter parameters = new NotificationInfoViewModel.Parameter(false)
			{
				NotificationList = GetNotificationList(commissioning)
			};

			ShowViewModel<NotificationInfoViewModel>(parameters);
		}

		/// <summary>
		/// Builds the list shown on the status page: device error strings first, then the
		/// presentation-mode and motion-detection test notices when those flags are set. A null
		/// commissioning gives an empty list.
		/// </summary>
		private List<string> GetNotificationList(Models.App.Commissioning commissioning)
	    {
	        var notificationList = new List<string>();

        	if (commissioning != null)
			{
				foreach (string errorString in ReportUtilities.GetErrorStrings(commissioning.DeviceErrors))
				{
					notificationList.Add(errorString);
				}

				if (commissioning.PresentationMode)
				{
					notificationList.Add(AppResources.NotificationPresentationModeMessage);
				}

				if (commissioning.IsInPirTestMode)
				{
					notificationList.Add(AppResources.MotionDetectionTestActive);
				}
			}

			return notificationList;
        }

        private void OpenConfiguration(Models.App.Commissioning commissioning)
	    {
            // The configuration page is opened read-only, so a stored commissioning cannot be
            // edited from here.
            var parameters = new ConfigurationBaseViewModel.Parameter(false)
            {
                Configuration = commissioning.Configuration,
                IsReadOnly = true
            };

	        ShowViewModel<ConfigurationViewModel>(parameters);
	    }

        private void OpenDeviceInfo(Models.App.Commissioning commissioning)
	    {
            // Device info is likewise opened read-only for a stored commissioning.
            DeviceInfoViewModel.Parameter parameters = new DeviceInfoViewModel.Parameter(false)
            {
                DeviceInfo = commissioning.DeviceInfo,
                IsReadOnly = true
            };

            ShowViewModel<DeviceInfoViewModel>(parameters);
        }

        private void OnDeviceDisconnected()
        {
            RefreshCommissionings();
        }

        protected override Task RemoveItemFromDataStoreAsync(CommissioningViewModel item)
        {
			return _commissioningDataStore.RemoveAsync(item.Commissioning);
        }

        public ICommand ResetFilterCommand
        {
            get
            {
                return _resetFilterCommand ?? (_resetFilterCommand = new Command(ResetFilterAsync));
            }
        }

        /// <summary>
        /// Clears the shared filter in place, which also clears the cached instance, then
        /// refreshes.
        /// </summary>
        private void ResetFilterAsync()
        {
            _filter.Reset();
            RefreshCommissionings();
        }

        /// <summary>
        /// Reads false whenever the filter UI is hidden, so a device-only filter set by device info
        /// is never shown as an active user filter.
        /// </summary>
        public bool IsFilterSet => _filter.IsSet && ShowFilterUi;

	    /// <summary>
	    /// Example: a Parameter with IsSelectable left at its default gives true; a missing or
	    /// different parameter type gives false.
	    /// </summary>
	    public bool IsSelectable => (ClassParameter as Parameter)?.IsSelectable ?? false;
    }
}
