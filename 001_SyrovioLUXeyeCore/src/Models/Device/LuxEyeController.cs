/*
 * Wraps one Bluetooth LE lighting controller: it builds the parameter proxies and characteristic
 * handlers for that device, reads and writes device info and configuration, and turns device
 * notifications into application-wide events. Reads and writes go through the parameter factory
 * bound to the device, either one parameter at a time or as whole byte and extended pages.
 * Incoming change notifications are matched by reflection to the model parameter with the same
 * topic and property id, updated in place, and republished on the Prism event aggregator. State
 * changes published for this controller trigger loading or applying configuration, and a loaded
 * flag stops repeated loads until the device goes offline. Most multi-step operations run inside
 * ExecuteTaskSafely, so their exceptions are traced and tracked but not rethrown.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Messages.CurrentDevice;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

using Prism.Events;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace Syrovio.LUXeye.Core.Models.Device
{
    public class LuxEyeController : ILuxEyeController
    {
       
        /// <summary>
        /// The BLE device this controller was built for; every parameter and handler below is
        /// created against it.
        /// </summary>
        private readonly IDevice _bleDevice;
        private readonly IEventAggregator _eventAggregator;
        private readonly IParameterFactory _parameterFactory;
        private readonly IKnownDeviceDataStore _knownDeviceDataStore;
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Used by ChangeFactoryNewStateAsync to write the programmed flag.
        /// </summary>
        private readonly PcsParameter<bool> _isProgrammed;
        private readonly PcsParameter<bool> _isInNetwork;
        /// <summary>
        /// Set after a full configuration load and cleared when the device reports Offline, so
        /// LoadConfigurationParametersFastAsync reloads only after a reconnect or when forced.
        /// </summary>
        private bool _areParametersLoaded;

        /// <summary>
        /// Chains to the device constructor, so omitting bleDevice still throws
        /// ArgumentNullException there before any device info is merged.
        /// </summary>
        public LuxEyeController(DeviceInfo deviceInfo, IDevice bleDevice = null)
            : this(bleDevice)
        {
            SetDeviceInfo(deviceInfo);
        }

        /// <summary>
        /// Services are resolved from the MvvmCross container, so they must be registered before
        /// any controller is constructed.
        /// </summary>
        public LuxEyeController(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            _eventAggregator = Mvx.Resolve<IEventAggregator>();
            _knownDeviceDataStore = Mvx.Resolve<IKnownDeviceDataStore>();
            _configurationDataStore = Mvx.Resolve<IConfigurationDataStore>();
            _bleDevice = bleDevice;
            var id = bleDevice.Id; 
            string name = bleDevice.DisplayName() ?? "";
            EsmxType type = bleDevice.GetDeviceType();
            // Demo mode is chosen only when the device object is a DeviceMock; State then reports
            // Demo regardless of connection.
            IsDemoModeEnabled = bleDevice is DeviceMock;
            _parameterFactory = new ParameterFactory(bleDevice);
            // Light state is read without a notification callback, while light level and
            // configuration changes get callbacks that republish them as events.
            LightState = new LightStateCharacteristicHandler(bleDevice,type, null);
            LightLevel = new LightLevelCharacteristicHandler(bleDevice,type, LightLevelNotificationCallback);
            ChangeNotification = new ConfigurationNotificationCharacteristicHandler(bleDevice, PropertyShortNotificationCallback);
            Configuration = new ConfigurationParametersProxy(_parameterFactory, type);
            Production = new Production(_parameterFactory);
            
            DeviceInfo  = new ControllerInfoProxy(_parameterFactory)
            {
                Id = id,
                Type = type,
                Name = name
            };
            LiveData = new LiveData(_parameterFactory);
            Network = new Network(_parameterFactory);
            PresentationMode = _parameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.PresentationMode);
            ErrorMuteFlags = _parameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.ErrorFilter);
            _isProgrammed =  _parameterFactory.CreateParameter<bool>(DeviceInfoPropertyIds.FactoryNewState);
            _isInNetwork =  _parameterFactory.CreateParameter<bool>(DeviceInfoPropertyIds.FactoryNewState);
            // The event is global, so OnDeviceStateChanged receives state changes of every
            // controller and filters for this one.
            _eventAggregator.GetEvent<ControllerStateChangedEvent>().Subscribe(OnDeviceStateChanged);
        }

        #region ILuxEyeController

        public Guid Id => DeviceInfo.Id;

        public string Name => DeviceInfo.Name;
        
        public string SerialNumber => DeviceInfo.SerialNumber;
        public EsmxType Type => DeviceInfo.Type;

        public IDevice BleDevice => _bleDevice;

        public IParameterFactory ParameterFactory => _parameterFactory;

        public ControllerState State
        {
            get
            {
                if(IsDemoModeEnabled) return ControllerState.Demo;
                // Demo takes precedence; otherwise both a Connected BLE state and IsAuthenticated
                // are needed for Online, and anything else is Offline.
                return (_bleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected && IsAuthenticated) ? ControllerState.Online : ControllerState.Offline;
            }
        } 

        public bool IsAuthenticated { get; set; }

        public ConfigurationParametersProxy Configuration { get; }

        public Network Network { get; }

        public byte NetworkIndex { get; set; }

        public LiveData LiveData { get; }

        public ControllerInfoProxy DeviceInfo { get; }

        private Production Production { get; }

        public PcsParameter<byte> ErrorMuteFlags { get; }

        public PcsParameter<bool> PresentationMode { get; }

        public GenericCharacteristicHandler<byte> LightLevel { get; }
        
        public GenericCharacteristicHandler<LightState> LightState { get; }

        
        public ConfigurationNotificationCharacteristicHandler ChangeNotification { get; }
        #endregion

        #region public methods
        /// <summary>
        /// True only when the stored admin password is neither null nor empty.
        /// </summary>
        public bool HasAdminPassword => !string.IsNullOrEmpty(DeviceInfo.AdminPassword);

        public bool HasUserPassword => !string.IsNullOrEmpty(DeviceInfo.UserPassword);

        public bool IsPresentationModeActive => PresentationMode.Value;

        private bool IsDemoModeEnabled { get;}

        public bool IsProgrammed => _bleDevice.IsProgrammed();

        public bool IsInNetwork => _isInNetwork.Value;

        /// <summary>
        /// Will be raise for identify and configuration parameters from a regular device
        /// if the parameter type is one of the listed below
        /// 1. PropertyType.Short - property has 0x01 or 0x81 as property type.
        /// 2. PropertyType.Medium - property has 0x02 fore property type
        /// and handled in the pcs command "GetMedParameterValue"
        /// </summary>
        /// <param name="pcsChangeParameter"></param>
        private void  PropertyShortNotificationCallback(PcsParameter pcsChangeParameter)
        {
            // Null notifications are ignored. Firmware updater notifications are forwarded as they
            // are, without looking up a model parameter.
            if (pcsChangeParameter == null)
                return;

            if (OnNonModelParameterValueChanged(pcsChangeParameter))
                return;

            var meta = pcsChangeParameter.ParameterMetaData;
            byte topicId = (byte) meta.TopicId;
            byte propertyId = meta.PropertyId;
            // Looks up the matching model parameter; a miss is already logged by GetParameter and
            // the notification is then dropped.
            var targetParameter = GetParameter(topicId, propertyId);

            if (targetParameter == null)
            {
                return;
            }

            OnModelParameterValueChanged(targetParameter, pcsChangeParameter);
        }

        /// <summary>
        /// Returns true when the notification was consumed here, which happens only for the
        /// firmware updater topic, so the caller does not also treat it as a model parameter.
        /// </summary>
        private bool OnNonModelParameterValueChanged(PcsParameter pcsChangeParameter)
        {
            var meta = pcsChangeParameter.ParameterMetaData;
            var topicId = meta.TopicId;

            if (topicId == TopicIds.FirmwareUpdater)
            {
                //raise event for firmware updater
                _eventAggregator.GetEvent<FirmwareUpdateEvent>().Publish(pcsChangeParameter);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the notified data into the model parameter only for Short and Medium property
        /// types and marks it updated; other types are just marked not updated. The published event
        /// carries the model parameter, not the notification object.
        /// </summary>
        private void OnModelParameterValueChanged(PcsParameter targetParameter, PcsParameter pcsChangeParameter)
        {
            var meta = targetParameter.ParameterMetaData;
            if (meta.PropertyType == PropertyType.Short || meta.PropertyType == PropertyType.Medium)
            {
                targetParameter.Data = pcsChangeParameter.Data;
                targetParameter.IsUpdated = true;
            }
            else
            {
                targetParameter.IsUpdated = false;
            }

            PubSubEvent<PcsParameter> eventToRaise = null;
            // Configuration topics share one event; live data raises an event only for device
            // errors and light regulation status; the listed other topics are traced; any unlisted
            // topic leaves eventToRaise null and nothing is published.
            switch (meta.TopicId)
            {
                case TopicIds.ConfigurationInfo:
                case TopicIds.ConfigurationParameter:
                case TopicIds.ConfigurationParameterExtended:
                case TopicIds.ConfigurationParameterInternal:
                    eventToRaise = _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>();
                    break;
                case TopicIds.LiveData:
                    {
                        switch (meta.PropertyId)
                        {
                            case (byte)LiveDataPropertyIds.DeviceErrors:
                                eventToRaise = _eventAggregator.GetEvent<ControllerErrorOccurredEvent>();
                                break;
                            case (byte)LiveDataPropertyIds.LightRegulationStatus:
                                eventToRaise = _eventAggregator.GetEvent<LightRegulationStatusChangedEvent>();
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case TopicIds.Reserved0:
                case TopicIds.DeviceInfo:
                case TopicIds.DeviceAction:
                case TopicIds.FirmwareUpdater:
                case TopicIds.NotUsed9:
                case TopicIds.Production:
                    Mvx.Trace("TopicId :" + meta.TopicId + " not handled");
                    break;
            }

            eventToRaise?.Publish(targetParameter);
        }

        /// <summary>
        /// async void because it is an event handler; the whole body runs inside ExecuteTaskSafely,
        /// so a failure here is logged and never reaches the publisher.
        /// </summary>
        private async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            // Reference comparison: only notifications for this exact controller instance are
            // acted on.
            if (controller != this)
            {
                return;
            }

            await ExecuteTaskSafely(async () =>
            {
                // In Demo and Online the current presentation mode is read first and broadcast, so
                // listeners can refresh before configuration work starts.
                if (State == ControllerState.Demo || State == ControllerState.Online)
                {
                    var isPresentationModeActive = await PresentationMode.GetAsync();
                    var message = new PresentationModeChangedMessage(isPresentationModeActive);
                    _eventAggregator.GetEvent<PresentationModeChangedEvent>().Publish(message);
                }

                switch (State)
                {
                    case ControllerState.Offline:
                        // Clearing the flag makes the next Online transition reload the
                        // configuration from the device.
                        _areParametersLoaded = false;
                        break;
                    case ControllerState.Demo:
                        var configuration = CreateSingleOfficeConfiguration();
                        // Demo devices get a fresh single-office configuration written through the
                        // page-based path.
                        await ApplyFastAsync(configuration);
                        break;
                    case ControllerState.Online:
                        // The load has its own safety wrapper, so a load failure is tracked under
                        // the load method's name.
                        await ExecuteTaskSafely(() => LoadConfigurationParametersFastAsync(), nameof(LoadConfigurationParametersFastAsync));
                        break;
                    default:
                        // State only yields Offline, Demo or Online, so this branch is reached
                        // only if the enum gains a value.
                        throw new ArgumentOutOfRangeException();
                }
            }, nameof(OnDeviceStateChanged));
        }

        /// <summary>
        /// Merges stored info into the proxy: Id and Type are taken only while still default,
        /// strings only when non-empty, coordinates only when non-zero, LastAccess only when set
        /// and ProjectId only when it has a value. For example, an empty incoming Name keeps the
        /// current one, while AutoConnect is always overwritten, even with false.
        /// </summary>
        public void SetDeviceInfo(DeviceInfo deviceInfo)
        {
            // Id - only on first initialization
            if (DeviceInfo.Id == default(Guid))
                DeviceInfo.Id = deviceInfo.Id;
            // Type - only on first initialization
            if (DeviceInfo.Type == default(EsmxType))
                DeviceInfo.Type = deviceInfo.Type;
            // Name
            if (!string.IsNullOrEmpty(deviceInfo.Name))
                DeviceInfo.Name = deviceInfo.Name;
            // Description
            if (!string.IsNullOrEmpty(deviceInfo.Description))
                DeviceInfo.Description = deviceInfo.Description;
            // Gtin
            if (!string.IsNullOrEmpty(deviceInfo.Gtin))
                DeviceInfo.Gtin = deviceInfo.Gtin;
            // SerialNumber
            if (!string.IsNullOrEmpty(deviceInfo.SerialNumber))
                DeviceInfo.SerialNumber = deviceInfo.SerialNumber;
            // FwVersion
            if (!string.IsNullOrEmpty(deviceInfo.FwVersion))
                DeviceInfo.FwVersion = deviceInfo.FwVersion;
            // HwVersion
            if (!string.IsNullOrEmpty(deviceInfo.HwVersion))
                DeviceInfo.HwVersion = deviceInfo.HwVersion;
            // AdminPassword
            if (!string.IsNullOrEmpty(deviceInfo.AdminPassword))
                DeviceInfo.AdminPassword = deviceInfo.AdminPassword;
            // UserPassword
            if (!string.IsNullOrEmpty(deviceInfo.UserPassword))
            {
                // The locked flag is copied only together with a non-empty user password.
                DeviceInfo.UserPassword = deviceInfo.UserPassword;
                DeviceInfo.UserPasswordLocked = deviceInfo.UserPasswordLocked;
            }
            // StreetAddress
            if (!string.IsNullOrEmpty(deviceInfo.StreetAddress))
                DeviceInfo.StreetAddress = deviceInfo.StreetAddress;
            // Latitude
            if (deviceInfo.Latitude != 0d)
                DeviceInfo.Latitude = deviceInfo.Latitude;
            // Longitude
            if (deviceInfo.Longitude != 0d)
                DeviceInfo.Longitude = deviceInfo.Longitude;
            // LastAccess
            if (deviceInfo.LastAccess != default(DateTime))
                DeviceInfo.LastAccess = deviceInfo.LastAccess;
            // ProjectId
            if (deviceInfo.ProjectId.HasValue)
                DeviceInfo.ProjectId = deviceInfo.ProjectId;

            DeviceInfo.AutoConnect =  deviceInfo.AutoConnect;
        }

        /// <summary>
        /// Wraps the new light level in a message with this controller as sender so subscribers can
        /// tell devices apart.
        /// </summary>
        private void LightLevelNotificationCallback(byte newValue)
        {
            var message = new DeviceLightLevelChangedMessage(this, newValue);
            _eventAggregator.GetEvent<DeviceLightLevelChangedEvent>().Publish(message);
        }

        /// <summary>
        /// Light level notifications always start first; configuration change notifications start
        /// only when lightLevelOnly is false.
        /// </summary>
        public async Task StartNotificationsAsync(bool lightLevelOnly = false)
        {
            await LightLevel.StartNotificationsAsync();
            if(lightLevelOnly)
            {
                return;
            }
            await ChangeNotification.StartNotificationsAsync();
        }

        /// <summary>
        /// Mirrors StartNotificationsAsync: light level always stops, configuration change
        /// notifications only when lightLevelOnly is false.
        /// </summary>
        public void StopNotifications(bool lightLevelOnly = false)
        {
            LightLevel.StopNotifications();
            if (lightLevelOnly)
            {
                return;
            }
            ChangeNotification.StopNotifications();
        }

        /// <summary>
        /// Reads a set of device parameters from a device like the device memory configuration
        /// parameters, version, ...
        /// </summary>
        /// <param name="readDescription">Read the description from the device memory</param>
        /// <returns></returns>
        public async Task ReadDeviceInfoAsync(bool readDescription = true)
        {
            // Parameters are read one after another, each awaited before the next request.
            var deviceInfo = DeviceInfo;

            await deviceInfo.NameParam.GetAsync();
            await deviceInfo.GtinParam.GetAsync();
            await deviceInfo.HwVersionParam.GetAsync();
            await deviceInfo.FwVersionParam.GetAsync();
            await deviceInfo.SerialNumberParam.GetAsync();
            await deviceInfo.AdminPasswordParam.GetAsync();
            await deviceInfo.UserPasswordParam.GetAsync();
           await deviceInfo.UserPasswordLockedParam.GetAsync();

            if (readDescription)
            {
                await deviceInfo.DescriptionParam.GetAsync();
            }

            // The proxy is saved to the known-device store afterwards; demo devices are skipped
            // there.
            await UpdateDeviceInfoInDataStoreAsync(deviceInfo);
        }


        /// <summary>
        /// Writes a set of device-info-parameters to a device memory.
        /// Will write the device info parameters (name / description)
        /// only to the device memory
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task PersistDeviceInfoAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Writes only name and description to the device, then saves the proxy locally.
            var deviceInfo = DeviceInfo;
            
            await deviceInfo.NameParam.SetAsync(cancellationToken);
            await deviceInfo.DescriptionParam.SetAsync(cancellationToken);
            
            await UpdateDeviceInfoInDataStoreAsync(deviceInfo);
           
        }

        /// <summary>
        /// will update on ly the name of device info from the device itself.
        /// </summary>
        /// <returns></returns>
        public async Task UpdateDeviceInfoNameAsync()
        {
            await DeviceInfo.NameParam.GetAsync();
        }

        /// <summary>
		 ///  will update just a few device info parameters from the device itself.
		 ///  it is necessary for new connected devices to get the last FwVersion.
		 ///  the last FwVersion is necessary for the firmware update check.
		 /// </summary>
		 /// <returns></returns>
        public async Task UpdateDeviceInfoAsync()
        {
            // Firmware version, name and password state are always re-read; serial number, GTIN
            // and hardware version are read only while still empty locally. Nothing is saved to
            // the data store here.
            var deviceInfo = DeviceInfo;

            await deviceInfo.FwVersionParam.GetAsync();

            if (string.IsNullOrEmpty(deviceInfo.SerialNumber))
                await deviceInfo.SerialNumberParam.GetAsync();

            if (string.IsNullOrEmpty(deviceInfo.Gtin))
                await deviceInfo.GtinParam.GetAsync();

            if (string.IsNullOrEmpty(deviceInfo.HwVersion))
                await deviceInfo.HwVersionParam.GetAsync();

            await deviceInfo.NameParam.GetAsync();

            await deviceInfo.UserPasswordLockedParam.GetAsync();

            await deviceInfo.UserPasswordParam.GetAsync();
            
        }

        /// <summary>
        /// Demo devices are never saved to the known-device store.
        /// </summary>
        private async Task UpdateDeviceInfoInDataStoreAsync(DeviceInfo deviceInfo)
        {
            if (!IsDemoModeEnabled)
            {
                await _knownDeviceDataStore.SaveOrUpdateAsync(deviceInfo);
            }
        }

        public async Task StopTestModeAsync()
        {
            // Writes the value 900 to the switch-off delay parameter.
            await Configuration.ConfigParameters.SwitchOffDelayTime.SetAsync(900);
        }

        public Task StartCalibrationAsync()
        {
            return SendCommandAsync(DeviceStatePropertyIds.StartCalibration);
        }

        public Task StartPirTestAsync()
        {
            return SendCommandAsync(DeviceStatePropertyIds.StartPirTest);
        }

        public Task StopPirTestAsync()
        {
            return SendCommandAsync(DeviceStatePropertyIds.StopPirTest);
        }

        public Task RebootAsync()
        {
            return SendCommandAsync(DeviceStatePropertyIds.Reboot);
        }

        /// <summary>
        /// Each command is a bool parameter created for the command id with true passed to the
        /// factory, then written to the device.
        /// </summary>
        private async Task SendCommandAsync(DeviceStatePropertyIds command)
        {
            var parameter = _parameterFactory.CreateParameter<bool>(command, true);
            await parameter.SetAsync();
        }

        /// <summary>
        /// Writes the programmed flag and publishes the status event only when the device does not
        /// already report itself as programmed; errors are logged, not thrown.
        /// </summary>
        public async Task ChangeFactoryNewStateAsync()
        {
            await ExecuteTaskSafely(async () =>
            {
                if (!IsProgrammed)
                {
                    await _isProgrammed.SetAsync(true);
                    _eventAggregator.GetEvent<FactoryNewStatusChangedEvent>().Publish();
                }
            }, nameof(ChangeFactoryNewStateAsync));
        }

        /// <summary>
        /// Writes true and publishes the status event only when the in-network parameter's current
        /// value is false.
        /// </summary>
        public async Task EnableIsInNetworkStateAsync()
        {
            await ExecuteTaskSafely(async () =>
            {
                if (!IsInNetwork)
                {
                    await _isInNetwork.SetAsync(true);

                    _eventAggregator.GetEvent<IsInNetworkStatusChangedEvent>().Publish();
                }
            }, nameof(EnableIsInNetworkStateAsync));
        }

        public Task ActivatePresentationModeAsync()
        {
            return TogglePresentationModeAsync(true);
        }

        public Task StopPresentationModeAsync()
        {
            return TogglePresentationModeAsync(false);
        }

        /// <summary>
        /// Starts from a single-office configuration; activating sets RegulationValue to 30 while
        /// deactivating keeps the default value. The configuration is applied before the flag is
        /// written, and the device is then marked programmed. That call has its own error wrapper,
        /// so its failure still lets the message be published.
        /// </summary>
        private async Task TogglePresentationModeAsync(bool isPresentationModeActive)
        {
            await ExecuteTaskSafely(async () =>
            {
                var configuration = CreateSingleOfficeConfiguration();

                if (isPresentationModeActive)
                {
                    configuration.RegulationValue = 30;
                }
                await ApplyFastAsync(configuration);
                await PresentationMode.SetAsync(isPresentationModeActive);
                await ChangeFactoryNewStateAsync();

                var message = new PresentationModeChangedMessage(isPresentationModeActive);
                _eventAggregator.GetEvent<PresentationModeChangedEvent>().Publish(message);
            }, nameof(TogglePresentationModeAsync));
        }

        /// <summary>
        /// Builds a new single-office configuration for this controller's device type.
        /// </summary>
        private Configuration.Configuration CreateSingleOfficeConfiguration()
        {
            return new Configuration.Configuration(ProfileType.SingleOffice, Type);
        }

        /// <summary>
        /// Apply the configuration to the device
        ///  - use the PCS protocol
        ///  - write one byte by one byte configuration data to the devices.
        /// </summary>
        /// <param name="configuration"></param>
        public async Task ApplyAsync(Configuration.Configuration configuration)
        {
            await CommonApplyAsync(configuration);

            //write parameters one byte by one byte
            foreach (var pair in Configuration.ConfigParameters.GetPcsParameterList())
            {
                await pair.Value.SetAsync();
            }
        }

        /// <summary>
        /// Apply the configuration to the device
        /// - use the SerialEmulation protocol
        /// - write page by page configuration data to the devices.
        /// </summary>
        /// <param name="configuration"></param>
        public async Task ApplyFastAsync(Configuration.Configuration configuration)
        {
            // Fast path: the byte page, StandByTime on its own and then the extended page. The
            // pages are built from the proxy values, so CommonApplyAsync must copy the
            // configuration into the proxy first.
            await CommonApplyAsync(configuration);

            //write parameters page by page

            await WriteOneByteParametersPageAsync();

            await Configuration.ConfigParameters.StandByTime.SetAsync();

            await WriteExtendedParametersPageAsync();
        }

        /// <summary>
        /// Copies the configuration into the proxy, then writes the configuration name and
        /// description; both apply paths start here.
        /// </summary>
        private async Task CommonApplyAsync(Configuration.Configuration configuration)
        {
            Configuration.Apply(configuration);

            await Configuration.Info.Name.SetAsync();
            await Configuration.Info.Description.SetAsync();
        }

        /// <summary>
        /// Collects the current proxy values for the single-byte settings into one page object and
        /// writes it with a single request.
        /// </summary>
        private async Task WriteOneByteParametersPageAsync()
        {

            var cp = Configuration.ConfigParameters;
            var parameters = ParameterFactory.CreateConfigurationByteParametersPage();
            parameters.StateAfterPowerFailure = cp.StateAfterPowerFailure.Value;
            parameters.LsAutomaticSwitchOff = cp.LsAutomaticSwitchOff.Value;
            parameters.LsAutomaticSwitchOn = cp.LsAutomaticSwitchOn.Value;
            parameters.MdAutomaticSwitchOn = cp.MdAutomaticSwitchOn.Value;
            parameters.PushButtonBehaviour = cp.PushButtonBehaviour.Value;
            parameters.StandByLevelState = cp.StandByLevelState.Value;
            parameters.StandByLevel = cp.StandByLevel.Value;
            parameters.MaxLightLevel = cp.MaxLightLevel.Value;
            parameters.MinLightLevel = cp.MinLightLevel.Value;
            parameters.SwitchOnLevel = cp.SwitchOnLevel.Value;
            parameters.SwitchOnMode = cp.SwitchOnMode.Value;
            parameters.Tolerance = cp.Tolerance.Value;
            await parameters.SetAsync();
        }

        /// <summary>
        /// Same as the byte page, but for the extended settings: switch-off delay, daylight
        /// regulation, motion detection and regulation value.
        /// </summary>
        private async Task WriteExtendedParametersPageAsync()
        {
            var cp = Configuration.ConfigParameters;
            var parameters = ParameterFactory.CreateConfigurationExtendedParametersPage();
            parameters.SwitchOffDelayTime = cp.SwitchOffDelayTime.Value;
            parameters.DayLightRegulation = cp.DayLightRegulation.Value;
            parameters.MotionDetection = cp.MotionDetection.Value;
            parameters.RegulationValue = cp.RegulationValue.Value;
            await parameters.SetAsync();
        }

        /// <summary>
        /// Skips the work while already loaded unless forceLoad is true. If any read throws, the
        /// flag stays false, so the next call tries again.
        /// </summary>
        public async Task LoadConfigurationParametersFastAsync(bool forceLoad = false)
        {
            if (!_areParametersLoaded || forceLoad)
            {
                var configurationInfo = Configuration.Info;
                var name = await configurationInfo.Name.GetAsync();
                // A configuration whose name matches a stored preset for this type takes its
                // description from its name; otherwise the description is read from the device.
                var preset = _configurationDataStore.GetPresetConfiguration(name, Configuration.Type);

                if (preset == null)
                {
                    await configurationInfo.Description.GetAsync();
                }
                else
                {
                    Configuration.Description = Configuration.Name;
                }

                await LoadOneByteParametersPageAsync();

                await Configuration.ConfigParameters.StandByTime.GetAsync();

                await LoadExtendedParametersPageAsync();

                // Set only after both pages and StandByTime were read, then
                // ConfigurationLoadedEvent tells listeners the proxy is filled.
                _areParametersLoaded = true;

                _eventAggregator.GetEvent<ConfigurationLoadedEvent>().Publish();
            }
        }

        /// <summary>
        /// Reads the whole byte page with one request and copies each field into the matching
        /// configuration parameter.
        /// </summary>
        private async Task LoadOneByteParametersPageAsync()
        {
            var parameters = ParameterFactory.CreateConfigurationByteParametersPage();
            await parameters.GetAsync();

            var cp = Configuration.ConfigParameters;
            cp.PushButtonBehaviour.Value = parameters.PushButtonBehaviour;
            cp.LsAutomaticSwitchOff.Value = parameters.LsAutomaticSwitchOff;
            cp.LsAutomaticSwitchOn.Value = parameters.LsAutomaticSwitchOn;
            cp.MdAutomaticSwitchOn.Value = parameters.MdAutomaticSwitchOn;
            cp.StandByLevel.Value = parameters.StandByLevel;
            cp.StandByLevelState.Value = parameters.StandByLevelState;
            cp.MaxLightLevel.Value = parameters.MaxLightLevel;
            cp.MinLightLevel.Value = parameters.MinLightLevel;
            cp.StateAfterPowerFailure.Value = parameters.StateAfterPowerFailure;
            cp.SwitchOnMode.Value = parameters.SwitchOnMode;
            cp.SwitchOnLevel.Value = parameters.SwitchOnLevel;
            cp.Tolerance.Value = parameters.Tolerance;
        }

        /// <summary>
        /// Reads the extended page with one request and copies its four fields into the
        /// configuration proxy.
        /// </summary>
        private async Task LoadExtendedParametersPageAsync()
        {
            var parameters = ParameterFactory.CreateConfigurationExtendedParametersPage();
            await parameters.GetAsync();

            var cp = Configuration.ConfigParameters;
            cp.DayLightRegulation.Value = parameters.DayLightRegulation;
            cp.MotionDetection.Value = parameters.MotionDetection;
            cp.RegulationValue.Value = parameters.RegulationValue;
            cp.SwitchOffDelayTime.Value = parameters.SwitchOffDelayTime;
        }
        #endregion

        /// <summary>
        /// Search entry point starting at this controller. Any exception thrown during the
        /// reflective search is tagged with the ids, tracked as a warning and turned into a null
        /// result.
        /// </summary>
        private PcsParameter GetParameter(byte topicId, byte propertyId)
        {
            try
            {
                return GetParameter(this, topicId, propertyId, 0);
            }
            catch (Exception ex)
            {
                ex.Data["TopicId"] = topicId;
                ex.Data["PropertyId"] = propertyId;
                Track.TrackWarning(ex, GetType().Name, "Parameter not found.");
                Mvx.Trace($"Parameter not found. TopicId: {topicId}; PropertyId: {propertyId}.");
                return null;
            }
        }

        /// <summary>
        /// Namespace of the Syrovio type; only property types whose namespace starts with it are
        /// searched recursively.
        /// </summary>
        private static string BaseNamespace => typeof(Syrovio).Namespace;

        /// <summary>
        /// Depth-first search over the public properties of target. A PcsParameter-typed property
        /// matches when its topic id and property id both equal the requested ones. Otherwise,
        /// non-array, non-enumerable properties from the base namespace are searched in turn. The
        /// first match in property order wins. level only counts the depth and does not limit it.
        /// </summary>
        private static PcsParameter GetParameter(object target, byte topicId, byte propertyId, int level)
        {
            if (target == null)
            {
                return null;
            }

            foreach (var property in target.GetType().GetProperties())
            {
                
                var type = property.PropertyType;

                if (typeof(PcsParameter).IsAssignableFrom(type))
                {
                    // A null value in a PcsParameter property throws on the metadata access, which
                    // the wrapping GetParameter catches.
                    var parameter = (PcsParameter)property.GetValue(target);

                    if ((byte)parameter.ParameterMetaData.TopicId != topicId ||
                        parameter.ParameterMetaData.PropertyId != propertyId)
                    {
                        continue;
                    }

                    return parameter;
                }
                // Strings are IEnumerable and framework types lie outside the base namespace, so
                // neither is searched; a proxy such as Configuration or LiveData is.
                if (!type.IsArray &&
                    !typeof(System.Collections.IEnumerable).IsAssignableFrom(type) &&
                    type.Namespace.StartsWith(BaseNamespace, StringComparison.OrdinalIgnoreCase))
                {
                    var withinParameter = GetParameter(property.GetValue(target), topicId, propertyId, level + 1);
                    if (withinParameter != null)
                    {
                        return withinParameter;
                    }
                }
            }
            return null;
        }
       
        /// <summary>
        /// Awaits the task and swallows any exception after tracing its message and tracking a
        /// warning under the caller's name, so callers continue as if it had succeeded.
        /// </summary>
        private async Task ExecuteTaskSafely(Func<Task> getTask, [CallerMemberName] string callerMemberName = "")
        {
            try
            {
                await getTask();
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackWarning(ex, GetType().Name, callerMemberName);
            }
        }
    }
}
