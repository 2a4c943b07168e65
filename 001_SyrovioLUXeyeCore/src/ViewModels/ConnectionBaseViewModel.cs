/*
 * Base for screens that show the state of the active LUXeye controller. The constructor resolves
 * its services from the container, Start subscribes to controller, presentation-mode and Bluetooth
 * device-lost events, and Cleanup drops the subscriptions. The state flags are computed from the
 * controller manager on each read, so UpdateStatus re-raises them when the page loads or resumes,
 * or when a state event arrives.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    #region using

    using System.Threading.Tasks;
    using Contracts;
    using Events.Bluetooth;
    using Events.Controller;
    using Messages.CurrentDevice;
    using Models.Device;
    using MvvmCross.Platform;
    using Prism.Events;

    #endregion

    public abstract class ConnectionBaseViewModel : BaseViewModel
    {
        #region Fields

        protected readonly ILuxEyeControllerManager ControllerManager;
        protected readonly IEventAggregatorComponent EventAggregator;

        #endregion

        #region Constructors

        protected ConnectionBaseViewModel()
        {
            EventAggregator = Mvx.Resolve<IEventAggregatorComponent>();
            ControllerManager = Mvx.Resolve<ILuxEyeControllerManager>();
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Empty hook for subclasses, run when the active controller changes.
        /// </summary>
        protected virtual void OnActiveControllerChanged(ActiveDeviceChangedMessage activeDeviceChangedMessage)
        {
        }

        #endregion


        /// <summary>
        /// With no active controller the device counts as offline, so this and CurrentDeviceState
        /// agree on Offline.
        /// </summary>
        public bool IsCurrentDeviceOffline => ActiveController == null ||
                                              ActiveController.State == ControllerState.Offline;

        public bool IsCurrentDeviceOnline => ActiveController?.State == ControllerState.Online;

        public bool IsCurrentDeviceInDemoMode => ActiveController?.State == ControllerState.Demo;

        protected ILuxEyeController ActiveController => ControllerManager.ActiveController;

        public ControllerState CurrentDeviceState => ActiveController?.State ?? ControllerState.Offline;

        /// <summary>
        /// Unlike the state properties, this has no null fallback, so it needs an active
        /// controller.
        /// </summary>
        protected ControllerInfoProxy CurrentDeviceInfo => ActiveController.DeviceInfo;

        public bool IsPresentationMode => ActiveController?.IsPresentationModeActive ?? false;

        #region Lifecycle

        public override void Start()
        {
            base.Start();

            // Subscriptions begin here and end only in Cleanup, so a view model that never starts
            // receives no events.
            EventAggregator.Subscribe<ActiveControllerChangedEvent, ActiveDeviceChangedMessage>(OnActiveControllerChanged);
            EventAggregator.Subscribe<ControllerStateChangedEvent, ILuxEyeController>(OnDeviceStateChanged);
            // The message payload is ignored; only the presentation flag is re-raised.
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>(_ => OnPresentationModeChanged());
            EventAggregator.Subscribe<DeviceLostEvent, Plugin.BLE.Abstractions.Contracts.IDevice>(OnDeviceLost);
        }

        private void OnPresentationModeChanged()
        {
            RaisePropertyChanged(() => IsPresentationMode);
        }

        protected virtual void OnDeviceLost(Plugin.BLE.Abstractions.Contracts.IDevice device)
        {
        }

        public override void Loaded()
        {
            base.Loaded();
            UpdateStatus();
        }

        public override void Resumed()
        {
            base.Resumed();
            UpdateStatus();
        }

        public override Task Cleanup()
        {
            // Ends the subscriptions from Start before the base cleanup runs.
            EventAggregator.UnsubscribeAll();

            return base.Cleanup();
        }

        #endregion

        /// <summary>
        /// These five properties have no backing fields, so bindings only see new values when
        /// change notifications are raised here.
        /// </summary>
        private void UpdateStatus()
        {
            RaisePropertyChanged(() => CurrentDeviceState);
            RaisePropertyChanged(() => IsCurrentDeviceOffline);
            RaisePropertyChanged(() => IsCurrentDeviceOnline);
            RaisePropertyChanged(() => IsCurrentDeviceInDemoMode);
            RaisePropertyChanged(() => IsPresentationMode);
        }

        /// <summary>
        /// Overrides should call the base, or the bound status properties stop refreshing.
        /// </summary>
        protected virtual void OnDeviceStateChanged(ILuxEyeController controller)
        {
            UpdateStatus();
        }
    }
}
