/*
 * Base view model for viewing and editing one device configuration in a lighting app, with Dali
 * and Switch device types. Start first creates one modify property per configuration field, each
 * tagged with the name of a group getter (light sensor, motion detection or advanced settings). It
 * then subscribes to them, so any change to their IsModified flag re-raises that group, the
 * overall modified state and the save availability. Setting CurrentConfiguration reloads the
 * push-button picker list for the device type and re-raises every binding on the main thread.
 * Saving inserts a clone the first time and later copies the edits into that stored copy.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Xamarin.Forms;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using MvvmCross.Platform.Core;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public abstract class ConfigurationBaseViewModel : ConnectionBaseViewModel
	{
		#region Constants

		/// <summary>
		/// Allowed range of Tolerance, which is the gap between the switch-on and switch-off light
		/// limits; SwitchOffLimit and UpdateTolerance both clamp to 5..250.
		/// </summary>
		private const int ToleranceMinValue = 5;
		private const int ToleranceMaxValue = 250;

		#endregion

		#region Private Fields

		/// <summary>
		/// Maps each registered modify property to the name of the group getter it belongs to, or
		/// to an empty string when it has no group. IsGroupModified and ModifyPropertyChanged look
		/// up groups here, and subscription walks its keys.
		/// </summary>
		protected readonly Dictionary<IModifyProperty,string> _modifyPropertyDictionary = new Dictionary<IModifyProperty, string>();

		protected readonly IConfigurationDataStore _configurationDataStore;
		private readonly ObservableCollection<PickerItemViewModel> _daliPushButtonBehaviourList;
		private readonly ObservableCollection<PickerItemViewModel> _switchPushButtonBehaviourList;
		protected readonly IUserDialogs _userDialogs;
		/// <summary>
		/// Stored copy of the configuration: null until the first save, then the instance that
		/// SaveAsync inserts or updates in the data store.
		/// </summary>
		private Configuration _previousConfiguration;
		private SaveConfigurationViewModel.Parameter _saveConfigurationViewModelParameters;
		private bool _showAdvancedParameters;
		/// <summary>
		/// Last switch-off limit, either computed by the getter or set from the UI; UpdateTolerance
		/// reads it to derive a new Tolerance.
		/// </summary>
		private int _switchOffLimit;

		#endregion

		#region Constructors

		protected ConfigurationBaseViewModel(IUserDialogs userDialogs,
		                                     IConfigurationDataStore configurationDataStore)
		{
			_userDialogs = userDialogs;
			_configurationDataStore = configurationDataStore;
			Title = AppResources.CurrentConfiguration;

			// The picker items wrap enum values with their display text; these two lists are the
			// same for both device types.
			StateAfterPowerFailureList = new ObservableCollection<PickerItemViewModel>
			{
				CreateVM(StatesAfterFailure.On),
				CreateVM(StatesAfterFailure.Off),
				CreateVM(StatesAfterFailure.LastState)
			};

			SwitchOnModeList = new ObservableCollection<PickerItemViewModel>
			{
                CreateVM(SwitchOnModeState.LastState),
                CreateVM(SwitchOnModeState.Level),
			};

			_switchPushButtonBehaviourList = new ObservableCollection<PickerItemViewModel>
			{
				CreateVM(PushButtonBehaviours.On),
				CreateVM(PushButtonBehaviours.OnOff)
			};

			// The copy constructor takes over the On and OnOff items from the switch list, and the
			// initializer then adds OnOffDimming. The Dali list therefore holds three items, and
			// the first two are the same instances as in the switch list.
			_daliPushButtonBehaviourList = new ObservableCollection<PickerItemViewModel>(_switchPushButtonBehaviourList)
			{
				CreateVM(PushButtonBehaviours.OnOffDimming)
			};
			// With no configuration loaded yet, IsDaliDeviceConfiguration is false, so the picker
			// starts with the two-item switch list.
			ReloadPushButtonBehaviourList();
			IsReadOnly = false;
		}

		/// <summary>
		/// Picks the text converter by the runtime enum type; any enum other than the three handled
		/// ones throws ArgumentException.
		/// </summary>
		private static PickerItemViewModel CreateVM(System.Enum option)
		{
			string text;
			var type = option.GetType();
			if (type == typeof(PushButtonBehaviours))
				text = Utils.Utils.ConvertPushbuttonBehaviourToString((PushButtonBehaviours)option);
			else if (type == typeof(StatesAfterFailure))
				text = Utils.Utils.ConvertStateAfterPowerFailureValueToString((StatesAfterFailure)option);
			else if (type == typeof(SwitchOnModeState))
				text = Utils.Utils.ConvertSwitchOnModeToString((SwitchOnModeState)option);
			else
				throw new ArgumentException("Invalid argument type", nameof(option));
			return new PickerItemViewModel(option, text);
		}

		private void ReloadPushButtonBehaviourList()
		{
			PushButtonBehaviourList = IsDaliDeviceConfiguration ? _daliPushButtonBehaviourList : _switchPushButtonBehaviourList;
		}

		#endregion

		#region Private/Protected Properties

		public abstract bool IsSaveNeeded { get; }

		public abstract bool IsDayLightRegulationValueShown { get; }

		protected abstract ConfigurationModifyProperty<T> CreateModifyProperty<T>(Expression<Func<Configuration, T>> propertyExpression, Expression<Func<bool>> groupProperty = null, Action<T> onUpdate = null);

		private Configuration _currentConfiguration;

		/// <summary>
		/// The setter reloads the push-button list before raising all properties.
		/// PushButtonBehaviourList raises no change itself, so that general refresh is what makes
		/// the picker show the list for the new device type.
		/// </summary>
		protected virtual Configuration CurrentConfiguration
		{
			get { return _currentConfiguration; }
			set
			{
				_currentConfiguration = value;
				ReloadPushButtonBehaviourList();
				RaiseAllPropertiesChanged();
			}
		}

		protected Configuration PreviousConfiguration
		{
			get { return _previousConfiguration; }
			set
			{
				_previousConfiguration = value;
				RaiseAllPropertiesChanged();
			}
		}

		public string CurrentConfigurationName
		{
			get
			{
				// No configuration gives an empty string and an empty name gives "-". A name that
				// matches a preset for the current type is shown localized instead of raw.
				if (CurrentConfiguration == null) return string.Empty;
				var configurationName = CurrentConfiguration.Name;
				if (string.IsNullOrEmpty(configurationName)) return "-";
				return IsPresetConfiguration(configurationName) ? configurationName.GetLocalizedProfileTypeName() : configurationName;
			}
		}

		public string CurrentConfigurationDescription
		{
			get
			{
				if (CurrentConfiguration == null) return string.Empty;
				var configurationDescription = CurrentConfiguration.Description;
				if (string.IsNullOrEmpty(configurationDescription)) return "-";
				return IsPresetConfiguration(configurationDescription) ? configurationDescription.GetLocalizedProfileTypeDescription(CurrentConfiguration.Type) : configurationDescription;
			}
		}

		protected bool IsDaliDeviceConfiguration
		{
			get
			{
				// False when no configuration is loaded, so every description and visibility
				// getter below falls back to the Switch variant in that case.
				return CurrentConfiguration?.Type == EsmxType.Dali;
			}
		}

		public string LightRegulationDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.LightRegulationDescription : AppResources.LightRegulationDescriptionSwitch; }
		}

		public string DaylightRegulationDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.DaylightRegulationDescription : AppResources.DaylightRegulationDescriptionSwitch; }
		}

		public string AutoSwitchOffDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.AutoSwitchOffDescription : AppResources.AutoSwitchOffDescriptionSwitch; }
		}

		public string AutoSwitchOnDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.AutoSwitchOnDescription : AppResources.AutoSwitchOnDescriptionSwitch; }
		}

		public string MotionDetectionDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.MotionDetectionDescription : AppResources.MotionDetectionDescriptionSwitch; }
		}

		public string SwitchOffDelayDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.SwitchOffDelayDescription : AppResources.SwitchOffDelayDescriptionSwitch; }
		}

		public string AutomaticSwitchOnDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.AutomaticSwitchOnDescription : AppResources.AutomaticSwitchOnDescriptionSwitch; }
		}

		public string PushButtonDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.PushButtonDescription : AppResources.PushButtonDescriptionSwitch; }
		}

		public string ActivateStandbyLevelDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.ActivateStandbyLevelDescription : AppResources.ActivateStandbyLevelDescriptionSwitch; }
		}

		public string StandbyLevelDescription
		{
			get { return AppResources.StandbyLevelDescription; }
		}

		public string StandByTimeDescription
		{
			get { return IsDaliDeviceConfiguration ? AppResources.StandByTimeDescription : AppResources.StandByTimeDescriptionSwitch; }
		}

		public string StateAfterPowerFailureDescription
		{
			get { return AppResources.StateAfterPowerFailureDescription; }
		}

		public string PushButtonBehaviourDescription
		{
			get
			{
				// Reads PushButtonBehaviour and StandByTime, so it needs CreateProperties to have
				// run. For OnOff and OnOffDimming, a StandByTime of 0xFFFF selects the
				// infinite-standby text; behaviours not listed give an empty string.
				switch (PushButtonBehaviour.Value)
				{
					case PushButtonBehaviours.OnOff:
						return StandByTime.Value == 0xFFFF
							       ? AppResources.PbOnOffWithInfiniteStandbyDescription
							       : AppResources.PbOnOffDescription;
					case PushButtonBehaviours.OnOffDimming:
						return StandByTime.Value == 0xFFFF
							       ? AppResources.PbOnOffDimmingWithInfiniteStandbyDescription
							       : AppResources.PbOnOffDimmingDescription;
					case PushButtonBehaviours.On:
						return AppResources.PbOnDescription;
					default:
						return string.Empty;
				}
			}
		}

		public string MaxLightLevelDescription
		{
			get { return AppResources.MaxLightLevelDescription; }
		}

		public string MinLightLevelDescription
		{
			get { return AppResources.MinLightLevelDescription; }
		}

		#endregion

		#region Public Properties

		public ConfigurationModifyProperty<string> Name { get; set; }

		public ConfigurationModifyProperty<string> Description { get; set; }

		public IList<PickerItemViewModel> StateAfterPowerFailureList { get; set; }

		public IList<PickerItemViewModel> SwitchOnModeList { get; set; }

		public IList<PickerItemViewModel> PushButtonBehaviourList { get; set; }

		public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOff { get; private set; }

		public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOn { get; private set; }

        public ConfigurationModifyProperty<bool> MotionDetectionActive { get; private set; } 

        public ConfigurationModifyProperty<bool> DayLightRegulationActive { get; private set; }

		public ConfigurationModifyProperty<ushort> DayLightRegulationValue { get; private set; }

		public ConfigurationModifyProperty<byte> SwitchOnMode { get; private set; }

        public ConfigurationModifyProperty<byte> Tolerance { get; private set; }

		public ConfigurationModifyProperty<byte> SwitchOnLevel { get; private set; }

		public ConfigurationModifyProperty<bool> MotionDetectionAutomaticSwitchOn { get; private set; }

		public ConfigurationModifyProperty<bool> ActivateStandbyLevel { get; private set; }

		public ConfigurationModifyProperty<bool> ActivateDimmingViaPushButton { get; private set; }

		public ConfigurationModifyProperty<byte> StandbyLevel { get; private set; }

		public ConfigurationModifyProperty<ushort> StandByTime { get; private set; }

		public ConfigurationModifyProperty<ushort> SwitchOffDelayValue { get; private set; }

		public ConfigurationModifyProperty<byte> MinLightLevel { get; private set; }

		public ConfigurationModifyProperty<byte> MaxLightLevel { get; private set; }

		public ConfigurationModifyProperty<StatesAfterFailure> StateAfterPowerFailure { get; private set; }

		public ConfigurationModifyProperty<PushButtonBehaviours> PushButtonBehaviour { get; private set; }
		
		public virtual bool IsTestMode
		{
			get { return false; }
		}

		public bool IsLoadBasisConfigurationVisible
		{
			// When no parameter was passed, the page counts as creating a new configuration, so
			// the button shows unless the page is read-only.
			get { return !IsReadOnly && (ClassParameter?.IsCreatingNew ?? true); }
		}

		public bool AdvancedButtonIsVisible
		{
			get { return IsDaliDeviceConfiguration; }
		}

		public virtual bool IsSetManuallyButtonShown
		{
			get { return true; }
		}

		public virtual bool IsSwitchOnLevelPickerVisible
		{
			get;
			set;
		}

		public bool ShowLightSensorParameters
		{
			get { return _showLightSensorParameters; }
			set
			{
				_showLightSensorParameters = value;
				RaisePropertyChanged(() => ShowLightSensorParameters);
			}
		}

		public bool ShowPresenceDetectionParameters
		{
			get { return _showPresenceDetectionParameters; }
			set
			{
				_showPresenceDetectionParameters = value;
				RaisePropertyChanged(() => ShowPresenceDetectionParameters);
			}
		}

		public bool IsVisibleSetManuallySwitchOnLevel
		{
			// True only for Dali configurations whose switch-on mode equals the Level option; the
			// Switch type never shows the manual level button.
			get { return IsDaliDeviceConfiguration && SwitchOnMode.Value == (byte)SwitchOnModeState.Level; }
		}

		public int SelectedSwitchOnMode
		{
			get { return SwitchOnMode.Value;}
			set
			{
				// The picker binds an int, which is narrowed to byte here. Re-selecting the
				// current mode returns early, so no modification or visibility change is raised.
				var selectedValue = (byte)value;
                if (SwitchOnMode.Value == selectedValue)
                {
                    return;
                }
                SwitchOnMode.Value = selectedValue;
                RaisePropertyChanged(() => IsVisibleSetManuallySwitchOnLevel);
			}
		}

		public bool ShowAdvancedParameters
		{
			get { return _showAdvancedParameters; }
			set
			{
				_showAdvancedParameters = value;
				RaisePropertyChanged(() => ShowAdvancedParameters);
			}
		}

		public bool IsLightSensorGroupModified
		{
			get
			{
				// Which fields count depends on whether daylight regulation is on. When it is on,
				// the toggle, the regulation value, auto-switch-off and tolerance count, and
				// auto-switch-on counts only while auto-switch-off is true. When it is off, only
				// the toggle, switch-on mode and switch-on level count; for example, a changed
				// Tolerance with regulation off leaves this false.
				return DayLightRegulationActive.Value
				       ? DayLightRegulationActive.IsModified ||
				         DayLightRegulationValue.IsModified ||
				         LightRegulationAutoSwitchOff.IsModified ||
				         (LightRegulationAutoSwitchOff.Value && LightRegulationAutoSwitchOn.IsModified) ||
				         Tolerance.IsModified
					       : (DayLightRegulationActive.IsModified ||
					          SwitchOnMode.IsModified ||
					          SwitchOnLevel.IsModified);
			}
		}

        public bool IsMotionDetectionGroupModified
        {
			get
			{
                // With motion detection off, only a change to the toggle itself counts, so edits
                // to the fields tied to this group are ignored while they are hidden.
                return MotionDetectionActive.Value ? IsGroupModified() : MotionDetectionActive.IsModified;
			}
        }

        public bool IsAdvancedSettingsGroupModified
        {
			get
			{
				// IsGroupModified gets this getter's name through CallerMemberName and matches it
				// against the group names stored in the dictionary.
				return IsGroupModified();
			}
        }

		/// <summary>
		/// True on every platform except iOS.
		/// </summary>
		public bool HasShadow => Device.RuntimePlatform != Device.iOS;

        public bool IsOffline => IsCurrentDeviceOffline;
		public virtual bool IsAutoCalibrateShown => false;

        /// <summary>
        /// Hides the base parameter with this class's Parameter type. A null base parameter gives
        /// null, while a parameter of another type throws InvalidCastException.
        /// </summary>
        public new Parameter ClassParameter => (Parameter)base.ClassParameter;

        public virtual bool IsTestModeSupported => false;

		public bool IsSwitchOnLimitModified => DayLightRegulationValue.IsModified;

		public bool IsSwitchOffLimitModified => Tolerance.IsModified;

		/// <summary>
		/// The bounds follow the switch-on limit; for example, a regulation value of 300 allows
		/// switch-off limits from 305 to 550.
		/// </summary>
		public int SwitchOffLimitMinValue => DayLightRegulationValue.Value + ToleranceMinValue;

		public int SwitchOffLimitMaxValue => DayLightRegulationValue.Value + ToleranceMaxValue;

		public int SwitchOnLimit
		{
			get { return DayLightRegulationValue.Value; }
			set
			{
				// The value is narrowed to ushort. After the change, the switch-off limit is
				// re-raised because its getter adds Tolerance to this value.
				if (DayLightRegulationValue.Value == value) return;
				DayLightRegulationValue.Value = (ushort)value;
				RaisePropertyChanged(() => IsSwitchOnLimitModified);
				RaisePropertyChanged(() => SwitchOffLimit);
			}
		}

		public int SwitchOffLimit 
		{ 
			get 
			{ 
				var dayLightRegValue = DayLightRegulationValue.Value;
				var tolerance = Tolerance.Value;
				// Clamps Tolerance to 5..250 before adding it. For example, with a regulation
				// value of 300, a tolerance of 3 gives 305, 100 gives 400 and 255 gives 550. The
				// result also overwrites the cached field.
				_switchOffLimit =
					tolerance < ToleranceMinValue ? dayLightRegValue + ToleranceMinValue :
						tolerance > ToleranceMaxValue ? dayLightRegValue + ToleranceMaxValue :
						dayLightRegValue + tolerance;

                return _switchOffLimit; 
			}
			set
            {
                // Compares against the cached value from the last get or set, then stores the new
                // limit so that UpdateTolerance can turn it back into a Tolerance.
                if(value == _switchOffLimit)
                {
                    return;
                }
                _switchOffLimit = value;
                UpdateTolerance();
				RaisePropertyChanged(() => IsSwitchOffLimitModified);
			}
		}

		public virtual bool CanSave
		{
			// Saving needs a connected device as well as the derived class's own rule for whether
			// there is anything to save.
			get { return !IsCurrentDeviceOffline && IsSaveNeeded; }
		}

		public bool IsLuxEyeD
		{
			get { return IsDaliDeviceConfiguration; }
		}

		public bool IsInfiniteAllowedInStandByTime
		{
			get { return IsLuxEyeD; }
		}

		public bool IsInfiniteAllowedInDelayTime
		{
			get { return false; }
		}

		public virtual bool IsConfigurationModified
		{
			get
			{
                return Name.IsModified ||
				       Description.IsModified ||
					   IsLightSensorGroupModified ||
				       IsMotionDetectionGroupModified ||
				       IsAdvancedSettingsGroupModified;
			}
		}

		public bool IsReadOnly { get; protected set; }

		public bool IsLuxEyeS => CurrentConfiguration?.Type == EsmxType.Switch;

		public virtual bool IsLoadConfigurationButtonShown => false;
		#endregion

		#region Private Methods

		private void UpdateTolerance()
		{
			// Tolerance becomes the limit minus the regulation value, capped at 250 and raised to
			// at least 5. For example, with regulation 300, a limit of 350 gives 50, 700 gives 250
			// and 302 gives 5. A limit at or below the regulation value, or an unchanged
			// tolerance, leaves Tolerance as it is, and the next read of SwitchOffLimit then
			// recomputes the cached value from it.
			var toleranceDelta = _switchOffLimit - DayLightRegulationValue.Value;
			if(toleranceDelta > ToleranceMaxValue) toleranceDelta = ToleranceMaxValue;
			if (toleranceDelta <= 0 || toleranceDelta == Tolerance.Value) return;
			Tolerance.Value = toleranceDelta > ToleranceMinValue ? (byte)toleranceDelta : (byte)ToleranceMinValue;
		}

		private void CreateProperties()
		{
            // Each call binds a configuration member, the group getter to re-raise and an optional
            // change callback. This runs from Start, so the modify properties stay null until
            // then, and any getter that reads them needs Start to have run first.
            Name = CreateModifyProperty<string>(info => info.Name);
			Description = CreateModifyProperty<string>(info => info.Description);
            DayLightRegulationActive = CreateModifyProperty<bool>(parameters => parameters.DayLightRegulation, () => IsLightSensorGroupModified);
			DayLightRegulationValue = CreateModifyProperty<ushort>(parameters => parameters.RegulationValue, () => IsLightSensorGroupModified);
			Tolerance = CreateModifyProperty<byte>(parameters => parameters.Tolerance, () => IsLightSensorGroupModified);
			LightRegulationAutoSwitchOff = CreateModifyProperty<bool>(parameters => parameters.LsAutomaticSwitchOff, () => IsLightSensorGroupModified);
			LightRegulationAutoSwitchOn = CreateModifyProperty<bool>(parameters => parameters.LsAutomaticSwitchOn, () => IsLightSensorGroupModified);
			SwitchOnMode = CreateModifyProperty<byte>(parameters => parameters.SwitchOnMode, () => IsLightSensorGroupModified);
			SwitchOnLevel = CreateModifyProperty<byte>(parameters => parameters.SwitchOnLevel, () => IsLightSensorGroupModified);
			// The callback keeps the standby level consistent when motion detection is switched
			// off.
			MotionDetectionActive = CreateModifyProperty<bool>(parameters => parameters.MotionDetection, () => IsMotionDetectionGroupModified, OnMotionDetectionActiveChanged);
			SwitchOffDelayValue = CreateModifyProperty<ushort>(parameters => parameters.SwitchOffDelayTime, () => IsMotionDetectionGroupModified);
			MotionDetectionAutomaticSwitchOn = CreateModifyProperty<bool>(parameters => parameters.MdAutomaticSwitchOn, () => IsMotionDetectionGroupModified);
			ActivateStandbyLevel = CreateModifyProperty<bool>(parameters => parameters.StandByLevelState , () => IsAdvancedSettingsGroupModified);
			StandbyLevel = CreateModifyProperty<byte>(parameters => parameters.StandByLevel, () => IsAdvancedSettingsGroupModified);
			StandByTime = CreateModifyProperty<ushort>(parameters => parameters.StandByTime, () => IsAdvancedSettingsGroupModified);
			StateAfterPowerFailure = CreateModifyProperty<StatesAfterFailure>(parameters => parameters.StateAfterPowerFailure, () => IsAdvancedSettingsGroupModified);
			// The callback only re-raises the description, which depends on the selected
			// behaviour.
			PushButtonBehaviour = CreateModifyProperty<PushButtonBehaviours>(parameters => parameters.PushButtonBehaviour, () => IsAdvancedSettingsGroupModified, OnPushButtonBehaviorChanged); 
			MaxLightLevel = CreateModifyProperty<byte>(parameters => parameters.MaxLightLevel, () => IsAdvancedSettingsGroupModified);
			MinLightLevel = CreateModifyProperty<byte>(parameters => parameters.MinLightLevel, () => IsAdvancedSettingsGroupModified);
        }

		private void OnPushButtonBehaviorChanged(PushButtonBehaviours pushButtonBehaviour)
		{
			RaisePropertyChanged(() => PushButtonBehaviourDescription);
		}

		private void OnMotionDetectionActiveChanged(bool isMotionDetectionActive)
		{
			if (!isMotionDetectionActive)
			{
				// Turning motion detection off also clears ActivateStandbyLevel; turning it back
				// on does not restore it.
				ActivateStandbyLevel.Value = false;
			}
		}

		private bool IsGroupModified([CallerMemberName]string groupName = "")
		{
			// Succeeds if any property registered under this group name is modified. Entries with
			// an empty group name never match a group getter's name.
			return _modifyPropertyDictionary.Any(kv => kv.Value != null && kv.Value.Equals(groupName) && kv.Key.IsModified);
		}

		protected void ConfigureModifyProperty(IModifyProperty property, Expression<Func<bool>> groupProperty)
        {
			// With no group expression the property is stored under an empty name. Dictionary.Add
			// throws if the same property is registered twice.
			var groupPropertyName = groupProperty != null
				                        ? this.GetPropertyNameFromExpression(groupProperty)
				                        : string.Empty;
			_modifyPropertyDictionary.Add(property, groupPropertyName);
        }

        protected virtual void EnsureAllPropertiesAreSubscribed()
        {
			foreach (var modifyProperty in _modifyPropertyDictionary.Keys)
			{
				var changedProperty = (INotifyPropertyChanged)modifyProperty;
				// Removing before adding keeps exactly one handler per property even when this
				// runs again; removing a handler that is not attached does nothing. Every key must
				// implement INotifyPropertyChanged, or the cast throws.
				changedProperty.PropertyChanged -= ModifyPropertyChanged;
				changedProperty.PropertyChanged += ModifyPropertyChanged;
			}
        }

        protected void ModifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsModified changes matter here. The owning group getter is re-raised by name,
            // then the save command's CanExecute and every property that shows save state are
            // refreshed.
            if (e.PropertyName == nameof(IModifyProperty.IsModified))
            {
                var modifyProperty = sender as IModifyProperty;
                if (modifyProperty != null && _modifyPropertyDictionary.ContainsKey(modifyProperty))
                {
                    var group = _modifyPropertyDictionary[modifyProperty];
                    RaisePropertyChanged(group);
                }

				_saveCommand?.ChangeCanExecute();
                RaisePropertyChanged(nameof(IsConfigurationModified));
                RaisePropertyChanged(nameof(IsSaveNeeded));
                RaisePropertyChanged(nameof(CanSave));
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

		protected bool IsPresetConfiguration(string name)
		{
            // With no configuration loaded, preset lookup uses the Dali type.
            var type = CurrentConfiguration?.Type ?? EsmxType.Dali;
            return _configurationDataStore.GetPresetConfiguration(name, type) != null;
		}

		private ICommand _stopTestModeCommand;
		public ICommand StopTestModeCommand
		{
			get { return _stopTestModeCommand ?? (_stopTestModeCommand = new Command(StopTestModeAsync)); }
		}

		/// <summary>
		/// async void, so the catch keeps failures from escaping: they are logged and shown as an
		/// error instead.
		/// </summary>
		private async void StopTestModeAsync()
		{
            try
            {
				await ActiveController.StopTestModeAsync();
				RaisePropertyChanged(() => IsTestMode);
				RaisePropertyChanged(() => SwitchOffDelayValue);
            }
            catch (Exception exception)
            {
				Track.TrackWarning(exception, GetType().Name, nameof(StopTestModeAsync));
                _userDialogs.ShowError(nameof(StopTestModeAsync));
            }
		}

		private ICommand _setManuallyCommand;
		public ICommand SetManuallyCommand
		{
			get { return _setManuallyCommand ?? (_setManuallyCommand = new Command(SetManuallySwitchOnLevel)); }
		}

		private void SetManuallySwitchOnLevel()
		{
            ShowViewModel<SwitchOnLevelViewModel>();
		}

		private Command _saveCommand;
		public ICommand SaveCommand
		{
			get
			{
                return _saveCommand ?? (_saveCommand = new Command(async () =>
				{
				    // Guards again at run time, because CanExecute may be stale. IsBusy blocks a
				    // second save while one is in flight and is reset even if SaveAsync throws.
				    if (IsBusy || !CanSave) return;
				    try
				    {
				        IsBusy = true;
				        await SaveAsync();
				    }
				    finally
				    {
				        IsBusy = false;
				    }
                }, () =>CanSave && !IsBusy));
            }
		}

        protected virtual async Task SaveAsync ()
		{
			try
			{
			    // The first save clones the current configuration and inserts it as a new record.
			    // Later saves copy the current values onto the stored instance and update it.
			    // Setting PreviousConfiguration already raises all properties, which is why only
			    // the update branch raises them explicitly.
			    if (PreviousConfiguration == null)
			    {
                    PreviousConfiguration = CurrentConfiguration.Clone();
                    await _configurationDataStore.InsertAsync(PreviousConfiguration);
                }
                else
			    {
			        PreviousConfiguration.Apply(CurrentConfiguration);
			        await _configurationDataStore.UpdateAsync(PreviousConfiguration);
			        RaiseAllPropertiesChanged();
			    }
                // In a modal flow with a close callback, the callback runs and the view model is
                // cancelled before the success message is shown.
                if (ClassParameter?.OnClose != null && ClassParameter.IsModal)
                {
                    ClassParameter.OnClose.Invoke();
                    this.Cancel();
                }
				_userDialogs.ShowSuccess(AppResources.SaveConfigurationSuccess, 1000);
			}
			catch (Exception exception)
			{
				Track.TrackWarning(exception, GetType().Name, nameof(SaveAsync));
				_userDialogs.ShowError(AppResources.SaveConfigurationError, 1000);
			}
		}

		public override void RaiseAllPropertiesChanged()
		{

			// Refreshing is queued on the UI thread, so the bindings and the save command's
			// CanExecute update after this call returns rather than during it.
			Device.BeginInvokeOnMainThread(() =>
			                               {
                                               _saveCommand?.ChangeCanExecute();
                                               base.RaiseAllPropertiesChanged();
				                           });
		}

		private ICommand _selectBasisConfigurationCommand;
		public ICommand SelectBasisConfigurationCommand
		{
			get { return _selectBasisConfigurationCommand ?? (_selectBasisConfigurationCommand = new Command(SelectBasisConfiguration)); }
		}

		public abstract void SelectBasisConfiguration();

		private ICommand _expandDaylightRegulationCommand;
		private bool _showLightSensorParameters;
		private bool _showPresenceDetectionParameters;

		public ICommand ExpandDaylightRegulationCommand
		{
			get { return _expandDaylightRegulationCommand ?? (_expandDaylightRegulationCommand = new Command(ExpandDaylightRegulation)); }
		}

		private void ExpandDaylightRegulation()
		{
			ShowLightSensorParameters = !ShowLightSensorParameters;
		}
		private ICommand _expandMotionDetectionCommand;
		public ICommand ExpandMotionDetectionCommand
		{
			get { return _expandMotionDetectionCommand ?? (_expandMotionDetectionCommand = new Command(ExpandMotionDetection)); }
		}

		private void ExpandMotionDetection()
		{
			ShowPresenceDetectionParameters = !ShowPresenceDetectionParameters;
		}

		private ICommand _expandAdvancedSettingsCommand;
		public ICommand ExpandAdvancedSettingsCommand
		{
			get { return _expandAdvancedSettingsCommand ?? (_expandAdvancedSettingsCommand = new Command(ExpandAdvancedSettings)); }
		}

		private void ExpandAdvancedSettings()
		{
			ShowAdvancedParameters = !ShowAdvancedParameters;
		}

		private ICommand _goToDeviceListCommand;
		public ICommand GoToDeviceListCommand
		{
			get {
			    return _goToDeviceListCommand ?? (_goToDeviceListCommand = new Command(GoToDeviceList));
			}
		}

		private void GoToDeviceList()
		{
            ShowAsCleanViewModel<AvailableDevicesListViewModel>();
		}

		private ICommand _changeCanBeEditableCommand;
		public ICommand ChangeCanBeEditableCommand
		{
			get { return _changeCanBeEditableCommand ?? (_changeCanBeEditableCommand = new Command(ChangeCanBeEditable)); }
		}

		/// <summary>
		/// The body is empty, so running this command changes nothing.
		/// </summary>
		private void ChangeCanBeEditable()
		{
			
		}

		private ICommand _editNameCommand;
		public ICommand EditNameCommand
		{
			get { return _editNameCommand ?? (_editNameCommand = new Command(async () => await OnEditNameAsync(), CanEditNameOrDescription)); }
		}

		protected virtual async Task<bool> OnEditNameAsync()
		{
			var result = await _userDialogs
				.PromptAsync(new PromptConfig
				             {
					             Text = CurrentConfiguration.Name,
					             Title = AppResources.Name,
					             CancelText = AppResources.Cancel,
					             InputType = Acr.UserDialogs.InputType.Name,
					             OkText = AppResources.Ok,
					             Message = AppResources.AddNameMessage,
					             Placeholder = AppResources.NamePlaceHolder
				             });
			if(result.Ok && !string.IsNullOrEmpty(result.Text))
			{
				var newNameValue = result.Text;
				// Names longer than 16 characters are cut; for example, a 20-character entry keeps
				// its first 16. Cancelling or entering nothing leaves the name unchanged and
				// returns false.
				if(newNameValue.Length > 16)
                {
					newNameValue = result.Text.Substring(0, 16);
                }
				Name.Value = newNameValue;
                RaisePropertyChanged(() => CurrentConfigurationName);
			    return true;
			}
            return false;
		}

		private bool CanEditNameOrDescription()
		{
			// Editing needs a configuration, a parameter that is not read-only (no parameter
			// counts as editable) and a name that is not a preset for the current device type.
			return !(ClassParameter?.IsReadOnly??false) && CurrentConfiguration != null && !IsPresetConfiguration(CurrentConfiguration.Name);
		}

		private ICommand _editDescriptionCommand;
		public ICommand EditDescriptionCommand
		{
			get { return _editDescriptionCommand ?? (_editDescriptionCommand = new Command(async () => await OnEditDescriptionAsync(), CanEditNameOrDescription)); }
		}

		private async Task<bool> OnEditDescriptionAsync()
		{
			var result = await _userDialogs
				.PromptAsync(new PromptConfig
				{
					Text = CurrentConfiguration.Description,
					Title = AppResources.Description,
					CancelText = AppResources.Cancel,
					InputType = Acr.UserDialogs.InputType.Name,
					OkText = AppResources.Ok,
					Message = AppResources.AddDescriptionMessage,
					Placeholder = AppResources.DescriptionPlaceHolder
				});
			if (result.Ok && !string.IsNullOrEmpty(result.Text))
			{
                var newDescriptionValue = result.Text;
                // Descriptions are cut to 128 characters in the same way as names.
                if (newDescriptionValue.Length > 128)
                {
                    newDescriptionValue = result.Text.Substring(0, 128);
                }
                Description.Value = newDescriptionValue;
				RaisePropertyChanged(() => CurrentConfigurationDescription);
			    return true;
			}
		    return false;
		}

        public override Task Cleanup()
        {
            // Detaches the handler from every registered property so they no longer call back into
            // this view model, then runs the caller's close callback if one was supplied.
            foreach (var modifyProperty in _modifyPropertyDictionary.Keys)
            {
                var changedProperty = (INotifyPropertyChanged)modifyProperty;
                changedProperty.PropertyChanged -= ModifyPropertyChanged;
            }
            ClassParameter?.OnClose?.Invoke();
            return base.Cleanup();
        }

        public override void Start()
        {
            base.Start();
            // CreateProperties must come first, because subscribing only reaches properties
            // already in _modifyPropertyDictionary.
            CreateProperties();
            EnsureAllPropertiesAreSubscribed();
        }

		#endregion

		#region Parameter

		/// <summary>
		/// Navigation input: the configuration to show, a close callback, and read-only and
		/// create-new flags that gate editing and the basis-configuration button.
		/// </summary>
		public class Parameter : BaseViewModelParameter
		{
		    public Parameter(bool isModal) : base(isModal)
		    {
		    }

		    public Configuration Configuration { get; set; }

		    public Action OnClose { get; set; }

		    public string Title { get; set; }

		    public bool IsReadOnly { get; set; }

		    public bool IsCreatingNew { get; set;}
		}

		#endregion
	}

}
