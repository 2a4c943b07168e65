/*
 * Builds the list of per-error notification toggles for the errors filter screen. For DALI devices
 * the list holds four DALI line errors, each bound to its localized label; for any other device
 * type it stays empty. Every entry reads and writes its muted state through the one
 * IDeviceErrorService instance injected here.
 */
using System;
using System.Collections.ObjectModel;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ErrorsFilterListViewModel : ConnectionBaseViewModel
    {
        private readonly IDeviceErrorService _deviceErrorService;

        public ErrorsFilterListViewModel(IDeviceErrorService deviceErrorService)
        {
            _deviceErrorService = deviceErrorService;
            // The device type is read once in the constructor, so the list is fixed for the
            // lifetime of this view model and is not rebuilt if the device changes.
            bool isDaliDevice = CurrentDeviceInfo.Type == EsmxType.Dali;
            ErrorsFilterList = isDaliDevice ? CreateDaliDeviceErrorsFilterList() : new ObservableCollection<NotificationFilterViewModel>();
            Title = AppResources.ErrorsFilterTitle;
        }

        public ObservableCollection<NotificationFilterViewModel> ErrorsFilterList { get; }

        private ObservableCollection<NotificationFilterViewModel> CreateDaliDeviceErrorsFilterList()
        {
            var list = new ObservableCollection<NotificationFilterViewModel>();
            list.Add(CreateNotificationFilterViewModel(ErrorIndex.DaliUartNoDevice, AppResources.NoDaliDeviceDetected));
            list.Add(CreateNotificationFilterViewModel(ErrorIndex.DaliUartShortcut, AppResources.DaliShortCut));
            list.Add(CreateNotificationFilterViewModel(ErrorIndex.DaliUartNoise, AppResources.DisturbedDaliLine));
            list.Add(CreateNotificationFilterViewModel(ErrorIndex.DaliUartLampFailure, AppResources.DaliUartLampFailure));
            return list;
        }

        /// <summary>
        /// Every entry shares the same service, so muting through one entry is visible to any other
        /// reader of that service.
        /// </summary>
        private NotificationFilterViewModel CreateNotificationFilterViewModel(ErrorIndex error, string name)
        {
            return new NotificationFilterViewModel(error, name, _deviceErrorService);
        }
    }
}
