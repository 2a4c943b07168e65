/*
 * Holds the configuration that is currently on the active controller and keeps it in step with the
 * device. Edits go through modify properties that locate the matching device parameter by property
 * name, using reflection, and write it. Device-state changes, resume and parameter-changed events
 * trigger reloads or UI refreshes. A load reads the device and looks up a preset or stored
 * configuration of the same name as PreviousConfiguration, the baseline for modification checks
 * and save decisions. A motion detection test loop shares a cancellation token source with the
 * parameter handler and Suspended, either of which can end it.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Acr.UserDialogs;

    using Contracts;

    using Events.Controller;

    using Models.Device;
    using Models.Device.Configuration;
    using Models.DeviceBleParameters;

    using MvvmCross.Platform;

    using Prism.Events;

    using Resources;

    using Utils;

    using Xamarin.Forms;

    public class CurrentConfigurationViewModel : ConfigurationBaseViewModel
    {
        /// <summary>
        /// Starts true so the first LoadParametersAsync reads from the device. It is cleared only
        /// after a successful load, and set again on going offline, on resume, and by the
        /// calibration close callback.
        /// </summary>
        private bool _configurationNeedUpdate = true;

        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        /// <summary>
        /// Non-null only while a motion detection test runs. MotionDetectionTest creates and
        /// disposes it, and OnCancelMotionDetectionTest cancels through it.
        /// </summary>
        private CancellationTokenSource _stopPirTestCancellationTokenSource;

        public CurrentConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
            : base(userDialogs, configurationDataStore)
        {
            Title = AppResources.CurrentConfiguration;

            // Every configuration parameter change lands in OnParameterUpdated, which refreshes
            // the derived flags and all bound properties.
            EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>(OnParameterUpdated);
        }

        /// <summary>
        /// Without a baseline there is nothing to compare against, so the configuration never
        /// counts as modified.
        /// </summary>
        public override bool IsConfigurationModified => PreviousConfiguration != null && base.IsConfigurationModified;

        /// <summary>
        /// While online, saving is offered when there are edits or when no stored or preset
        /// configuration matched the device's one.
        /// </summary>
        public override bool IsSaveNeeded => !IsOffline && (IsConfigurationModified || PreviousConfiguration == null);

        /// <summary>
        /// Each read of these getters builds a new Command.
        /// </summary>
        public ICommand MotionDetectionTestCommand => new Command(MotionDetectionTest);
        public ICommand AdvancedCommand => new Command(AdvancedCalibration);
        public ICommand AutoCalibrateCommand => new Command(AutoCalibrate);

        public override bool IsTestMode => SwitchOffDelayValue.Value == 32767;

        public override bool IsAutoCalibrateShown => true;

        public override bool IsDayLightRegulationValueShown => IsLuxEyeD && IsAutoCalibrateShown;

        public override bool IsLoadConfigurationButtonShown => true;

        public override bool IsTestModeSupported => true;

        /// <summary>
        /// Null when no controller is active; the members below that dereference it expect one.
        /// </summary>
        protected override Configuration CurrentConfiguration => ActiveController?.Configuration;

        private void AdvancedCalibration()
        {
            // Types other than Dali and Switch open nothing.
            if (CurrentConfiguration.Type == EsmxType.Dali)
            {
                AdvancedCalibrationLuxEyeD();
            }
            else if (CurrentConfiguration.Type == EsmxType.Switch)
            {
                AdvancedCalibrationLuxEyeS();
            }
        }

        private void AdvancedCalibrationLuxEyeS()
        {
            // The Switch page gets fixed limits and no close callback, so nothing here is reloaded
            // after it closes.
            ShowModalViewModel<AdvancedLightCalibrationLuxEyeSViewModel>(
                new AdvancedLightCalibrationLuxEyeSViewModel.Parameter(false)
                {
                    SwitchOffLimit = 125,
                    SwitchOnLimit = 100
                });
        }

        private void AdvancedCalibrationLuxEyeD()
        {
            ShowViewModel<AdvancedLightCalibrationViewModel>(
                new AdvancedLightCalibrationViewModel.Parameter(false)
                {
                    OnClose = OnCloseAutoCalibrateDialog
                });
        }

        /// <summary>
        /// Runs when the advanced calibration page closes, and refresh decides whether the next
        /// LoadParametersAsync reloads. Outside presentation mode it reads the calculated
        /// regulation value fresh from the device and writes it back as the regulation value. A
        /// negative reading is ignored.
        /// </summary>
        private async void OnCloseAutoCalibrateDialog(bool refresh)
        {
            _configurationNeedUpdate = refresh;

            if (!IsPresentationMode)
            {
                await Task.Delay(500);

                var newRegulationValue = await ActiveController.LiveData.CalculatedRegulationValue.GetAsync(true);

                if (newRegulationValue >= 0)
                {
                    await ActiveController.Configuration.ConfigParameters.RegulationValue.SetAsync((ushort)newRegulationValue);

                    RaisePropertyChanged(nameof(DayLightRegulationValue));
                }
            }
        }

        /// <summary>
        /// For extended parameters, property 0x02 recomputes DayLightRegulationActive, where 255
        /// counts as inactive. Property 0x00 recomputes MotionDetectionActive, where 0 counts as
        /// inactive, and ends a running motion detection test once test mode is left. Every event
        /// then raises all properties.
        /// </summary>
        private void OnParameterUpdated(PcsParameter parameter)
        {
            ParameterMetaData parameterMetaData = parameter.ParameterMetaData;
            byte propertyId = parameterMetaData.PropertyId;
            TopicIds topicId = parameterMetaData.TopicId;

            if (topicId == TopicIds.ConfigurationParameterExtended)
            {
                if (propertyId == 0x02)
                {
                    DayLightRegulationActive.Value = DayLightRegulationValue.Value != 255;
                }
                else if (propertyId == 0x00)
                {
                    MotionDetectionActive.Value = SwitchOffDelayValue.Value != 0;

                    // Stop PIR Test
                    if (!IsTestMode && _stopPirTestCancellationTokenSource != null)
                    {
                        OnCancelMotionDetectionTest();
                    }
                }
            }

            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// With a group property, a change writes the parameter, updates the factory-new state and
        /// then calls onUpdate, with no loading indicator. Without one, only the write happens,
        /// inside a loading indicator with failures tracked, and onUpdate is not used.
        /// </summary>
        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(Expression<Func<Configuration, T>> propertyExpression, Expression<Func<bool>> groupProperty = null, Action<T> onUpdate = null)
        {
            Action<T> onModify = groupProperty != null
                ? new Action<T>(async parameterValue => await SetParameterPropertyAsync(propertyExpression, parameterValue, onUpdate))
                : new Action<T>(async parameterValue => await SetParameterPropertyAsync(propertyExpression));

            // The getter lambdas are evaluated on each use, so the property follows a changed
            // controller or a reloaded baseline.
            ConfigurationModifyProperty<T> modifyProperty =
                new ConfigurationModifyProperty<T>(() => CurrentConfiguration, () => PreviousConfiguration, propertyExpression, onModify);

            ConfigureModifyProperty(modifyProperty, groupProperty);

            return modifyProperty;
        }

        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression, T parameterValue, Action<T> onUpdate = null)
        {
            // SetAsync looks this name up as a property name, first on ConfigParameters and then
            // on Info.
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);

            await SetAsync(propertyName);
            await ActiveController.ChangeFactoryNewStateAsync();

            onUpdate?.Invoke(parameterValue);
        }

        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);

            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                await SetAsync(propertyName);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, TrackingAction.SetProperty.ToString(), propertyName);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// ConfigParameters is searched first, so a name found on both hosts resolves there.
        /// </summary>
        private async Task SetAsync(string parameterPropertyName)
        {
            PcsParameter parameter = GetParameter(ActiveController?.Configuration.ConfigParameters, parameterPropertyName)
                                     ?? GetParameter(ActiveController?.Configuration.Info, parameterPropertyName);

            await parameter.SetAsync(CancellationToken.None);
        }

        /// <summary>
        /// A null host, a missing name or a matching property whose type is not a PcsParameter each
        /// give null.
        /// </summary>
        private static PcsParameter GetParameter(object parameterPropertiesHost, string parameterPropertyName)
        {
            if (parameterPropertiesHost == null)
                return null;

            var parameterProperties = parameterPropertiesHost.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            var parameterProperty = parameterProperties.FirstOrDefault(x => x.Name == parameterPropertyName);

            if (parameterProperty != null)
            {
                var propertyType = parameterProperty.PropertyType;

                if (typeof(PcsParameter).IsAssignableFrom(propertyType))
                {
                    return (PcsParameter)parameterProperty.GetValue(parameterPropertiesHost);
                }
            }

            return null;
        }

        public override void SelectBasisConfiguration()
        {
            // The parameter object is kept in a field because the OnSelect lambda reads
            // SelectedProfile from the same object once a profile is chosen.
            _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
            {
                IsCurrentConfigurationShown = false,
                Title = AppResources.Profiles,
                OnSelect = () => ApplyProfileAsync(_selectConfigurationViewModelParameters.SelectedProfile),
                EsmxType = CurrentConfiguration.Type
            };

            ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        /// <summary>
        /// Returns false when the user declines or the apply fails, and true once the profile is on
        /// the device. The result goes back to the selection dialog through OnSelect.
        /// </summary>
        private async Task<bool> ApplyProfileAsync(ViewModels.ItemViewModels.ProfileListItemViewModel profile)
        {
            try
            {
                bool sure =
                    await
                        _userDialogs.ConfirmAsync($"{AppResources.ApplyProfileMessage} '{profile.Name}'",
                            AppResources.ConfirmApplyProfile);
                if (!sure)
                {
                    return false;
                }

                _userDialogs.ShowLoading(AppResources.PleaseWait);

                await ActiveController.ApplyFastAsync(profile.Configuration);
                if (ActiveController.PresentationMode.Value)
                {
                    await ActiveController.PresentationMode.SetAsync(true);
                }

                await ActiveController.ChangeFactoryNewStateAsync();
                // The applied profile becomes the baseline, so the state just written counts as
                // unmodified.
                PreviousConfiguration = profile.Configuration;

                RaiseAllPropertiesChanged();
                return true;
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackWarning(ex, nameof(CurrentConfigurationViewModel), TrackingAction.ApplyProfileAsync.ToString());
                _userDialogs.Alert(
                    $"Failed to apply profile {profile.Name}");
                return false;
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Offline only marks the configuration for reload. Online and Demo both load at once. Any
        /// other state throws.
        /// </summary>
        protected override async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);

            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    _configurationNeedUpdate = true;
                    break;
                case ControllerState.Online:
                // LoadParametersAsync itself skips the read unless the reload flag is set and the
                // device is neither offline nor in demo mode.
                case ControllerState.Demo:
                    await LoadParametersAsync();
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(nameof(IsOffline));
        }

        private async void AutoCalibrate()
        {
            await StartAutoCalibrationAsync();
        }

        /// <summary>
        /// After confirmation, a Dali device in presentation mode whose regulation value is not
        /// already 30 only gets that value set; every other case starts calibration on the device.
        /// Both paths then wait 7000 ms and reload the configuration. For example, Dali in
        /// presentation mode at exactly 30 falls to StartCalibrationAsync. Errors are only traced
        /// and tracked, and the regulation value is refreshed either way.
        /// </summary>
        private async Task StartAutoCalibrationAsync()
        {
            bool sure = await
                _userDialogs.ConfirmAsync(AppResources.AutoCalibrateMessage, AppResources.AutoCalibrationTitle,
                    AppResources.AutoCalibrationOk, AppResources.AutoCalibrationCancle);
            if (sure)
            {
                try
                {
                    _userDialogs.ShowLoading(AppResources.PleaseWait);

                    // AutoCalibrate for Presentation Mode at 30Lux with EsmxType Dali only
                    if (CurrentConfiguration.Type == EsmxType.Dali && IsPresentationMode &&
                        DayLightRegulationValue.Value != 30)
                    {
                        DayLightRegulationValue.Value = 30;
                    }
                    else
                    {
                        await ActiveController.StartCalibrationAsync();
                    }

                    await Task.Delay(7000);

                    await UpdateCurrentConfigurationAsync();
                }
                catch (Exception e)
                {
                    Mvx.Trace(e.Message);
                    Track.TrackWarning(e, nameof(CurrentConfigurationViewModel),
                        TrackingAction.StartAutoCalibrationAsync.ToString());
                }
                finally
                {
                    RaisePropertyChanged(nameof(DayLightRegulationValue));

                    _userDialogs.HideLoading();
                }
            }
        }

        /// <summary>
        /// Starts the PIR test and shows a loading dialog whose stop button cancels the token
        /// source. It restarts the test every minute until cancelled and then stops it on the
        /// device. Errors from starting or stopping are swallowed, and finally always hides the
        /// dialog and clears the token source.
        /// </summary>
        private async void MotionDetectionTest()
        {
            try
            {
                var sure = await _userDialogs.ConfirmAsync(AppResources.MotionDetectionTestMessage,
                    AppResources.MotionDetectionTestTitle);

                if (sure)
                {
                    _stopPirTestCancellationTokenSource = new CancellationTokenSource();

                    await ActiveController.StartPirTestAsync();

                    _userDialogs.Loading(AppResources.MotionDetectionTestActive, OnCancelMotionDetectionTest,
                        AppResources.StopMotionDetectionTest).Show();

                    try
                    {
                        while (!_stopPirTestCancellationTokenSource.IsCancellationRequested)
                        {
                            // Cancellation aborts this delay at once instead of waiting out the
                            // minute. The resulting TaskCanceledException ends the loop, for
                            // example 10 s into a wait when stop is pressed.
                            await Task.Delay(TimeSpan.FromMinutes(1), _stopPirTestCancellationTokenSource.Token);

                            await ActiveController.StartPirTestAsync();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Task was cancled because motion detection test is over; catch the exception
                        // so it is not considered as unhandeld.
                    }


                    // Reached only after cancellation. A failure here falls to the outer catch.
                    await ActiveController.StopPirTestAsync();
                }
            }
            catch (Exception)
            {
                // Failed to start or stop PIR-Test.
            }
            finally
            {
                _userDialogs.HideLoading();

                // The check is needed because declining the confirmation never creates the source.
                if (_stopPirTestCancellationTokenSource != null)
                {
                    _stopPirTestCancellationTokenSource.Dispose();
                    _stopPirTestCancellationTokenSource = null;
                }
            }
        }

        private void OnCancelMotionDetectionTest()
        {
            _stopPirTestCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Cancelling ends the test loop, which then stops the PIR test on the device.
        /// </summary>
        public override void Suspended()
        {
            base.Suspended();

            // Stop PIR-Test if App state changes.
            OnCancelMotionDetectionTest();
        }

        public override async void Resumed()
        {
            base.Resumed();

            // Sync parameters because App state changed.
            _configurationNeedUpdate = true;
            // Even with the flag forced, the read is skipped while offline or in demo mode.
            await LoadParametersAsync();

            // A set auto switch-on flag is turned off after every resume.
            if (LightRegulationAutoSwitchOn.Value)
            {
                LightRegulationAutoSwitchOn.Value = false;
            }

            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// forceLoad bypasses all three conditions, offline included. Example: offline with the
        /// flag set and no force loads nothing. A load without a baseline asks whether to save the
        /// device configuration. The flag is cleared only on success, so a failed read retries on
        /// the next call.
        /// </summary>
        public async Task LoadParametersAsync(bool forceLoad = false)
        {
            if ((_configurationNeedUpdate && !IsOffline && !IsCurrentDeviceInDemoMode) || forceLoad)
            {
                try
                {
                    IsBusy = true;

                    _userDialogs.ShowLoading(AppResources.LoadingConfig);
                    await UpdateCurrentConfigurationAsync();
                    _userDialogs.HideLoading();

                    if (PreviousConfiguration == null)
                    {
                        ConfirmConfig cc = new ConfirmConfig
                        {
                            Message = AppResources.NewConfigurationDetectedMsg,
                            OkText = AppResources.Ok,
                            CancelText = AppResources.Cancel,
                            Title = AppResources.NewConfigurationDetected
                        };

                        bool sure = await _userDialogs.ConfirmAsync(cc);

                        if (sure)
                        {
                            await SaveAsync();
                        }
                        else
                        {
                            _userDialogs.Toast(AppResources.ConfigurationNotSaved);
                        }
                    }

                    _configurationNeedUpdate = false;

                }
                catch (Exception e)
                {
                    Mvx.Trace(e.Message);
                    Track.TrackWarning(e, nameof(CurrentConfigurationViewModel),
                        TrackingAction.LoadParametersAsync.ToString());

                    // Hidden again because the failure may occur before the earlier HideLoading
                    // ran.
                    _userDialogs.HideLoading();
                    _userDialogs.Alert(AppResources.ConfigurationReadError);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Reads the device configuration first, so Name and Type are current. The baseline is then
        /// looked up by that name, trying a preset for the device type and, if none, a stored
        /// configuration.
        /// </summary>
        private async Task UpdateCurrentConfigurationAsync()
        {
            await ActiveController.LoadConfigurationParametersFastAsync(true);

            var configurationName = CurrentConfiguration.Name;

            var configuration = _configurationDataStore.GetPresetConfiguration(configurationName, CurrentConfiguration.Type);

            if (configuration == null)
            {
                configuration = await _configurationDataStore.LoadAsync(configurationName);
            }

            PreviousConfiguration = configuration;
        }

        protected override async Task SaveAsync()
        {
            // Preset-named configurations never reach base.SaveAsync. A clone with an empty name
            // goes to the save dialog, so it is stored under a new name.
            if (IsPresetConfiguration(CurrentConfiguration.Name))
            {
                Configuration configuration = CurrentConfiguration.Clone();
                configuration.Name = string.Empty; // This will force the user to give a name in the save dialog
                var parameter = new ConfigurationWizard.SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = configuration,
                    OnClose = OnCloseSaveAsPresetConfiguration
                };
                ShowModalViewModel<ConfigurationWizard.SaveConfigurationViewModel>(parameter);
            }
            else
            {
                await base.SaveAsync();
            }
        }

        /// <summary>
        /// The saved configuration becomes the baseline. Its name and description are written to
        /// the device's configuration info, so a later UpdateCurrentConfigurationAsync finds it by
        /// name.
        /// </summary>
        private async void OnCloseSaveAsPresetConfiguration(Configuration savedConfig)
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                PreviousConfiguration = savedConfig;

                var currentConfigurationInfo = ActiveController.Configuration.Info;

                await currentConfigurationInfo.Name.SetAsync(PreviousConfiguration.Name);
                await currentConfigurationInfo.Description.SetAsync(PreviousConfiguration.Description);
                RaiseAllPropertiesChanged();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(CurrentConfigurationViewModel),
                    TrackingAction.OnCloseSaveAsPresetConfiguration.ToString());
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// A successful rename is followed by base.SaveAsync, which stores all pending edits; that
        /// is why the user is asked first when edits exist. Returns false if the user declines or
        /// the base rename does not succeed.
        /// </summary>
        protected override async Task<bool> OnEditNameAsync()
        {
            if (IsConfigurationModified)
            {
                var cc = new ConfirmConfig
                {
                    Message = "Changing the name while having changes (*) will implicitly save all changes. Do you want to continue?",
                    Title = "Warning",
                    OkText = AppResources.Ok,
                    CancelText = AppResources.Cancel
                };

                bool sure = await _userDialogs.ConfirmAsync(cc);

                if (!sure)
                {
                    return false;
                }
            }

            bool check = await base.OnEditNameAsync();

            if (check)
            {
                await base.SaveAsync();
                return true;
            }

            return false;
        }
    }
}
