/*
 * Keeps the home tab's notification list for the current device: DALI device errors, a firmware
 * update offer, a PIR test mode entry and a presentation mode entry. LoadNotificationsAsync clears
 * and rebuilds the whole list on Start, Resumed, a user profile change and a device state change.
 * Between rebuilds, event aggregator handlers add or remove single entries. Every insertion goes
 * through AddNotification, which keeps the list ordered by NotificationType and drops duplicates.
 * Each mutating path raises HasNotifications and NotificationCounter so the counter badge follows
 * the list. Each NotificationViewModel carries resolve and remove callbacks back into this class,
 * which navigate to troubleshooting or firmware screens or stop a device mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Events;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Events.Errors;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliShortcut;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels
{
    [Permission(AppType.User)]
    public class NotificationsTabViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Handles the conversion of NotificationType to the appropriate image used to display the notification
        /// </summary>
        private readonly IValueConverter _notificationTypeToImageConverter;

        /// <summary>
        /// Holds references to device errors the device has (these are the "managed" errors, e.g DALI errors)
        /// </summary>
        private readonly IDeviceErrorService _deviceErrorService;

        /// <summary>
        /// Holds the service that manages the firmware upgrades
        /// </summary>
        private readonly IImprovedFirmwareUpdateService _firmwareUpdaterService;

        /// <summary>
        /// Holds the UserDialogs service reference
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Holds the user service reference (for information about the user type)
        /// </summary>
        private readonly IUserService _userService;

        #region PIR Test Mode Notification

        /// <summary>
        /// Holds the notification viewmodel for the PIR test mode so that this viewmodel can be used also after its creation (eg. remove)
        /// </summary>
        private NotificationViewModel _testModeNotificationViewModel;

        #endregion

        private NotificationViewModel _selectedNotificationViewModel;

        /// <summary>
        /// Services come from the Mvx container rather than constructor injection, so they must be
        /// registered before this view model is built. The subscriptions are live from here on, so
        /// events that arrive before Start can add entries that Start's reload then clears and
        /// rebuilds.
        /// </summary>
        public NotificationsTabViewModel()
        {
            Title = AppResources.Notifications;

            _firmwareUpdaterService = Mvx.Resolve<IImprovedFirmwareUpdateService>();
            _deviceErrorService = Mvx.Resolve<IDeviceErrorService>();
            _userDialogs = Mvx.Resolve<IUserDialogs>();
            _userService = Mvx.Resolve<IUserService>();

            Notifications = new ObservableCollection<NotificationViewModel>();
            _notificationTypeToImageConverter = new NotificationTypeToImageConverter();

            EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>(OnConfigurationParameterChanged);
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>(OnPresentationModeChanged);
            EventAggregator.Subscribe<ErrorOccurredEvent, ErrorIndex>(OnErrorOccurred);
            EventAggregator.Subscribe<ErrorRemovedEvent, ErrorIndex>(OnErrorRemoved);
            // A profile change triggers a full reload because firmware notification eligibility
            // depends on the special and test user flags read in LoadNewFirmwareNotificationAsync.
            EventAggregator.Subscribe<UserProfileChangedEvent>(ReLoadNotifications);
        }

        /// <summary>
        /// Holds all the notifications this device has
        /// </summary>
        public ObservableCollection<NotificationViewModel> Notifications { get; }

        /// <summary>
        /// Gets the notification counter, or <c>null</c> if there are no notifications at all (so the counter will not be shown)
        /// </summary>
        public string NotificationCounter => Notifications.Count <= 0 ? null : Notifications.Count.ToString();

        #region Event Handlers

        /// <summary>
        /// Only the parameter with topic ConfigurationParameterExtended and property id 0 re-reads
        /// the PIR test mode state; every other configuration change is ignored.
        /// </summary>
        private async void OnConfigurationParameterChanged(PcsParameter parameter)
        {
            var config = parameter.ParameterMetaData;

            if (config.TopicId == TopicIds.ConfigurationParameterExtended && config.PropertyId == 0)
            {
                await UpdatePirTestModeNotificationAsync();
            }
        }

        private void OnPresentationModeChanged(PresentationModeChangedMessage message)
        {
            var isPresentationModeActive = message.IsPresentationModeActive;
            UpdateNotificationForPresentationMode(isPresentationModeActive);
        }

        #endregion

        /// <summary>
        /// Adds the presentation mode entry when the flag is true and removes it when false, so
        /// repeated calls with the same flag leave the list unchanged.
        /// </summary>
        private void UpdateNotificationForPresentationMode(bool shouldAddNotification)
        {
            if (shouldAddNotification)
            {
                // This check returns early, which also skips the property change notifications at
                // the end, since nothing changed.
                var alreadyInList = Notifications.Any(notification => notification.Type == NotificationType.PresentationMode);

                if (alreadyInList)
                {
                    return;
                }

                // Resolving this entry calls StopPresentationMode, which asks for confirmation
                // before stopping the mode on the controller.
                var notification = new NotificationViewModel(RemoveAction, StopPresentationMode)
                {
                    Type = NotificationType.PresentationMode,
                    Name = AppResources.NotificationPresentationModeTitle,
                    Description = AppResources.NotificationPresentationModeMessage,
                    ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.PresentationMode),
                };

                AddNotification(notification);
            }
            else
            {
                // FirstOrDefault returns null when there is no presentation entry, so turning the
                // mode off twice is harmless.
                var targetPresentationModeNotification = Notifications.FirstOrDefault(notification => notification.Type == NotificationType.PresentationMode);

                if (targetPresentationModeNotification != null)
                {
                    Notifications.Remove(targetPresentationModeNotification);
                }
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        #region Pir Test Mode Notification

        /// <summary>
        /// Shows the PIR test mode entry only while the device is online and SwitchOffDelayTime
        /// reads exactly 32767. Being offline, any other value, or a failed read all fall through
        /// to removing the entry.
        /// </summary>
        private async Task UpdatePirTestModeNotificationAsync()
        {
            if (IsCurrentDeviceOnline)
            {
                try
                {
                    // The read is awaited, so the device state can change in between; the result
                    // is only used to decide whether to show the entry.
                    var switchOffDelayTimeParam = await ActiveController.Configuration.ConfigParameters.SwitchOffDelayTime.GetAsync(false);
                    if (switchOffDelayTimeParam == 32767)
                    {
                        // test mode
                        if (_testModeNotificationViewModel == null)
                        {
                            // create notification
                            _testModeNotificationViewModel = new NotificationViewModel(RemoveAction, StopPirTestModeAsync)
                            {
                                Type = NotificationType.PirTestMode,
                                Name = AppResources.DeviceInTestMode,
                                Description = AppResources.DeviceInTestModeDescription,
                                ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.PirTestMode)
                            };
                        }

                        // The view model instance is kept in a field and reused across calls, so
                        // Contains compares by reference and stops a second copy from being
                        // inserted.
                        if (!Notifications.Contains(_testModeNotificationViewModel))
                        {
                            AddNotification(_testModeNotificationViewModel);
                        }

                        // Returning here keeps the entry from being removed by the code below,
                        // which is meant for the not-in-test-mode case.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(UpdatePirTestModeNotificationAsync));
                    Mvx.Trace(ex.Message);
                }
            }

            // test mode remove notification
            if (_testModeNotificationViewModel != null)
            {
                // Clearing the field means the next time test mode is detected a fresh
                // notification view model is built.
                Notifications.Remove(_testModeNotificationViewModel);
                _testModeNotificationViewModel = null;
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        /// <summary>
        /// A failure to stop test mode is only logged, and the notification state is re-read either
        /// way, so the entry disappears only if the device no longer reports 32767.
        /// </summary>
        private async void StopPirTestModeAsync(NotificationViewModel obj)
        {
            try
            {
                await ActiveController.StopTestModeAsync();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(StopPirTestModeAsync));
            }
            await UpdatePirTestModeNotificationAsync();
        }
        #endregion

        #region Errors Notifications
        private void OnErrorOccurred(ErrorIndex error)
        {
            AddErrorInList(error);
        }

        /// <summary>
        /// Maps each supported DALI error to its resolve handler. Only DaliUartShortcut,
        /// DaliUartNoise, DaliUartNoDevice and DaliUartLampFailure are handled.
        /// </summary>
        private void AddErrorInList(ErrorIndex error)
        {
            switch (error)
            {
                case ErrorIndex.DaliUartShortcut:
                    AddDeviceErrorNotification(error, ResolveDaliUartShortcutAction);
                    break;
                case ErrorIndex.DaliUartNoise:
                    AddDeviceErrorNotification(error, ResolveDaliUartNoiseAction);
                    break;
                case ErrorIndex.DaliUartNoDevice:
                    AddDeviceErrorNotification(error, ResolveDaliUartNoDeviceAction);
                    break;
                case ErrorIndex.DaliUartLampFailure:
                    AddDeviceErrorNotification(error, ResolveDaliUartLampFailureAction);
                    break;
                // Any other error index throws, so the property change notifications below are
                // skipped. The exception reaches whoever called, which is LoadErrors during a
                // reload or the event handler for ErrorOccurredEvent.
                default:
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        private void AddDeviceErrorNotification(ErrorIndex error, Action<NotificationViewModel> action)
        {
            // Title and description come from localization keys built from the enum name. For
            // DaliUartNoise the keys are "DaliUartNoise" and "DaliUartNoiseDescription", so a new
            // error value needs both resource entries.
            var name = LocalizationService.GetString(error.ToString());
            var description = LocalizationService.GetString(error + "Description");
            var imageName = ConvertNotificationTypeToImageName(NotificationType.DeviceError);
            AddNotification(new NotificationViewModel(RemoveAction, action)
            {
                Description = description,
                Name = name,
                ItemIconSource = imageName,
                Type = NotificationType.DeviceError,
                ErrorIndex = error
            });
        }

        /// <summary>
        /// Matches on both the DeviceError type and the error index, so removing one DALI error
        /// leaves other error entries in place.
        /// </summary>
        private void OnErrorRemoved(ErrorIndex error)
        {
            foreach (var notification in Notifications)
            {
                if (notification.Type == NotificationType.DeviceError && notification.ErrorIndex == error)
                {
                    Notifications.Remove(notification);
                    // Stopping right after Remove is required: changing an ObservableCollection
                    // while a foreach is enumerating it makes the next MoveNext throw. Only the
                    // first match is removed, which is enough because AddNotification stops
                    // duplicates from being added.
                    break;
                }
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }
        #endregion

        public override void Resumed()
        {
            base.Resumed();

            ReLoadNotifications();
        }

        public override void Start()
        {
            base.Start();

            ReLoadNotifications();
        }

        /// <summary>
        /// An async void wrapper, so it can be used as a parameterless event handler and called
        /// from the synchronous Start and Resumed overrides.
        /// </summary>
        private async void ReLoadNotifications()
        {
            await LoadNotificationsAsync();
        }

        /// <summary>
        /// The reload is fired without waiting, so a quick second state change can start another
        /// reload while the first is still awaiting device or firmware calls.
        /// </summary>
        protected override void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);

            // note that the result is not awaited
#pragma warning disable 4014
            LoadNotificationsAsync();
#pragma warning restore 4014
        }

        /// <summary>
        /// Steps run in a fixed order on a cleared list: errors, firmware, PIR test mode, then
        /// presentation mode. Because AddNotification sorts by type, this order does not decide the
        /// displayed order, only which awaits happen first.
        /// </summary>
        private async Task LoadNotificationsAsync()
        {
            Notifications.Clear();

            LoadErrors();

            await LoadNewFirmwareNotificationAsync();

            await UpdatePirTestModeNotificationAsync();

            // Unlike the PIR check, presentation mode is also read in demo mode, because the flag
            // comes from ActiveController rather than a device read.
            if (IsCurrentDeviceOnline || IsCurrentDeviceInDemoMode)
            {
                var isPresentationModeActive = ActiveController.IsPresentationModeActive;
                UpdateNotificationForPresentationMode(isPresentationModeActive);
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        /// <summary>
        /// The firmware offer is never shown in the user app or while the device is offline. It is
        /// also not shown when the update service has no NewVersion to compare against.
        /// </summary>
        private async Task LoadNewFirmwareNotificationAsync()
        {
            if (Syrovio.IsUserApp)
            {
                return;
            }
            
            if (!IsCurrentDeviceOnline)
            {
                return;
            }

            var showFirmwareNotification = false;
            var limitFwVersionFor300Devices = new Version(2, 1, 4);
            var fwVersionParam = CurrentDeviceInfo.FwVersionParam;
            var currentVersion = fwVersionParam.Version;

            if (_firmwareUpdaterService?.NewVersion == null)
            {
                return;
            }

            // Special users are offered an update only when they are exactly on 2.1.4 and
            // NewVersion is higher. For example, current 2.1.4 with new 2.2.0 shows the offer, but
            // current 2.1.5 does not.
            if (_userService.IsSpecialUser)
            {
                if (currentVersion == limitFwVersionFor300Devices && currentVersion < _firmwareUpdaterService.NewVersion)
                {
                    showFirmwareNotification = true;
                }
            }
            else if (_userService.IsTestUser)
            {
                // Test users need a version above 2.1.4, and they also see the offer when already
                // on NewVersion because of the <= comparison. For example, current 2.2.0 with new
                // 2.2.0 shows it. Other users instead rely on the service's IsUpdateNeeded, again
                // only above 2.1.4.
                if (currentVersion > limitFwVersionFor300Devices && currentVersion <= _firmwareUpdaterService.NewVersion)
                {
                    showFirmwareNotification = true;
                }
            }
            else if (_firmwareUpdaterService.IsUpdateNeeded && currentVersion > limitFwVersionFor300Devices)
            {
                showFirmwareNotification = true;
            }

            if (showFirmwareNotification)
            {
                try
                {
                    // The progress value returned by the update service decides which variant is
                    // shown. Below 0.1 counts as not started and offers a fresh update; anything
                    // else offers to resume.
                    var progress = await _firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
                    
                    string name;
                    string description;
                    Action<NotificationViewModel> addAction;
                    
                    if (progress < 0.1f)
                    {
                        name = AppResources.NewFirmWareAvailable;
                        description = string.Format(AppResources.NewFirmWareAvailableDescription,
                                                    _firmwareUpdaterService.NewVersion.ToString(3));
                        addAction = ResolveNewFirmwareAction;
                    }
                    else
                    {
                        name = AppResources.ResumeFwUpdate;
                        // NewVersion.ToString(3) prints major.minor.build, for example "2.2.0".
                        // The "F" format prints progress with the current culture's default number
                        // of decimal digits.
                        description = string.Format(AppResources.FirmWareUpdateVersionPausedAt, 
                                                    _firmwareUpdaterService.NewVersion.ToString(3),
                                                    progress.ToString("F"));
                        // The resume variant opens the update screen with
                        // ShouldStartUpdateImmediately set, while the fresh variant opens it
                        // without a parameter.
                        addAction = ResolveNewFirmwareActionWithAutoStart;
                    }
                    
                    AddNotification(new NotificationViewModel(RemoveAction, addAction)
                    {
                        Name = name,
                        Description = description,
                        ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.FirmwareUpdate),
                        Type = NotificationType.FirmwareUpdate
                    });
                }
                catch (Exception ex)
                {
                    Track.TrackError(ex, GetType().Name, nameof(LoadNewFirmwareNotificationAsync));
                }
            }
        }

        /// <summary>
        /// Rebuilds error entries from the errors currently held by the device error service. An
        /// exception, such as an unsupported error index, ends the loop, and the errors after it
        /// are not listed.
        /// </summary>
        private void LoadErrors()
        {
            try
            {
                foreach (var error in _deviceErrorService.Errors)
                {
                    AddErrorInList(error);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Finds the index of the first entry whose Type is greater than the new one and inserts
        /// there. New entries therefore land after existing ones of the same type, and the list
        /// stays sorted by NotificationType. For example, existing types 0, 0, 2 and a new type 1
        /// give i = 2.
        /// </summary>
        private void AddNotification(NotificationViewModel notificationViewModel)
        {
            var i = 0;
            for (; i < Notifications.Count; i++)
            {
                if (Notifications[i].Type > notificationViewModel.Type)
                {
                    // insert
                    break;
                }
            }
            
            // Device errors count as duplicates only when both the type and ErrorIndex match, so
            // several different DALI errors can coexist. Every other type allows at most one
            // entry.
            if (notificationViewModel.Type == NotificationType.DeviceError)
            {
                // specific
                var itemExists = Notifications.Any(notification => notification.Type == NotificationType.DeviceError &&
                                                           notification.ErrorIndex == notificationViewModel.ErrorIndex);
                if (itemExists)
                {
                    return;
                }
            }
            else
            {
                // simple
                var itemExists = Notifications.Any(notification => notification.Type == notificationViewModel.Type);
                if (itemExists)
                {
                    return;
                }
            }

            // When no greater type exists, i equals Count and Insert appends at the end.
            Notifications.Insert(i, notificationViewModel);
        }

        public bool HasNotifications => Notifications.Count > 0;

        #region Error notification actions

        private void ResolveDaliUartLampFailureAction(NotificationViewModel obj)
        {
        }

        private void ResolveDaliUartShortcutAction(NotificationViewModel obj)
        {
            // Only the shortcut and no-device errors open troubleshooting screens; the noise and
            // lamp failure handlers do nothing.
            ShowViewModel<DaliShortcutTroubleshootingViewModel>();
        }

        private void ResolveDaliUartNoiseAction(NotificationViewModel obj)
        {
        }

        private void ResolveDaliUartNoDeviceAction(NotificationViewModel obj)
        {
            ShowViewModel<NoDaliTroubleshootingViewModel>();
        }

        private void ResolveNewFirmwareAction(NotificationViewModel obj)
        {
            ShowModalViewModel<UpdateFirmwareViewModel>();
        }
        
        private void ResolveNewFirmwareActionWithAutoStart(NotificationViewModel obj)
        {
            var parameter = new UpdateFirmwareViewModel.Parameter {ShouldStartUpdateImmediately = true};
            ShowModalViewModel<UpdateFirmwareViewModel>(parameter);
        }
        #endregion

        #region Presentation Mode Notification
        /// <summary>
        /// The finally block calls HideLoading on every path, including a declined confirmation
        /// where ShowLoading never ran, and when stopping fails.
        /// </summary>
        private async void StopPresentationMode(NotificationViewModel obj)
        {
            try
            {
                var confirmed = await _userDialogs.ConfirmAsync(AppResources.StopPresentationModeMessage,
                    string.Empty, AppResources.Yes, AppResources.No);
                if (!confirmed) return;

                // The loading indicator is shown only after the user confirms and covers the
                // controller call.
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                await ActiveController.StopPresentationModeAsync();
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }
        #endregion

        private void RemoveAction(NotificationViewModel notificationViewModel)
        {
        }

        /// <summary>
        /// The converter is called with a null target type, parameter and culture, and its result
        /// is cast straight to string. The converter must therefore return a string for every
        /// NotificationType used here.
        /// </summary>
        private string ConvertNotificationTypeToImageName(NotificationType notificationType)
        {
            return (string) _notificationTypeToImageConverter.Convert(notificationType, null, null, null);
        }
    }

    /// <summary>
    /// A single list row that forwards user actions to callbacks supplied by its owner, passing
    /// itself so the owner knows which entry was acted on.
    /// </summary>
    public class NotificationViewModel : ListItemViewModel
    {
        /// <summary>
        /// Holds the remove action
        /// </summary>
        private readonly Action<NotificationViewModel> _removeAction;

        /// <summary>
        /// Holds the resolve action
        /// </summary>
        private readonly Action<NotificationViewModel> _resolveAction;

        /// <summary>
        /// Holds the delete command
        /// </summary>
        private ICommand _onDeleteCommand;

        /// <summary>
        /// Holds the resolve command
        /// </summary>
        private ICommand _onResolveCommand;

        /// <summary>
        /// Both callbacks are stored as given. Commands invoke them without a null check, so a null
        /// action throws when the matching command runs.
        /// </summary>
        public NotificationViewModel(Action<NotificationViewModel> removeAction, Action<NotificationViewModel> resolveAction)
            : base(null, null)
        {
            _removeAction = removeAction;
            _resolveAction = resolveAction;
        }

        public NotificationType Type { get; set; }

        public ErrorIndex ErrorIndex { get; set; }

        /// <summary>
        /// The command is created on first read and cached, so every read returns the same
        /// instance.
        /// </summary>
        public ICommand OnResolveCommand => _onResolveCommand ?? (_onResolveCommand = new Command(() =>
                                                                                       {
                                                                                           _resolveAction.Invoke(this);
                                                                                       }));

        public ICommand OnDeleteCommand => _onDeleteCommand ?? (_onDeleteCommand = new Command(() =>
                                                                                     {
                                                                                         _removeAction.Invoke(this);
                                                                                     }));
    }

    public class SelectConfigurationTableView : TableView
    {
        public SelectConfigurationViewModelParameter Parameter { get; set; }
    }

    public class SelectConfigurationViewModelParameter
    {
        public string Name { get; set; }
    }
}
