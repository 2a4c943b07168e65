/*
 * Shows or edits one device configuration. The configuration passed in is kept as the previous one
 * while edits go to a clone, and each modify property reads both through delegates. Start loads
 * the parameter's configuration and read-only flag. Saving a newly created configuration routes to
 * a modal save page whose close callback closes this page and notifies the caller, while other
 * saves go to the base class. For new configurations a base profile can be picked, which replaces
 * both copies.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Bluetooth;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Plugin.BLE.Abstractions.Extensions;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ConfigurationViewModel : ConfigurationBaseViewModel
    {
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        
        private ICommand _sendEmailCommand;

        public ConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
            : base(userDialogs, configurationDataStore)
        {
            Title = AppResources.ModifyConfiguration;
        }

        public override bool IsSaveNeeded => IsConfigurationModified;

        /// <summary>
        /// This page hides manual setting, auto-calibration and test mode; these overrides always
        /// report false.
        /// </summary>
        public override bool IsSetManuallyButtonShown => false;

        public override bool IsAutoCalibrateShown => false;

        public override bool IsTestModeSupported => false;

        public override bool IsTestMode => false;

        public ICommand SendEmailCommand => _sendEmailCommand ?? (_sendEmailCommand = new Command(SendEmail));

        private void SendEmail()
        {
        }

        /// <summary>
        /// Equivalent to !IsReadOnly &amp;&amp; IsSaveNeeded: read-only forbids saving, and an
        /// editable but unmodified configuration also gives false.
        /// </summary>
        public override bool CanSave => !(IsReadOnly || !IsSaveNeeded);

        /// <summary>
        /// While editable, the button shows the stop-editing image.
        /// </summary>
        public string EditButtonImage => !IsReadOnly ? "stopedit.png" : "edit.png";

        public override bool IsDayLightRegulationValueShown => IsLuxEyeD;
        
        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(
            Expression<Func<Configuration, T>> propertyExpression, Expression<Func<bool>> groupProperty = null,
            Action<T> onUpdate = null)
        {

            // Delegates rather than captured objects, so properties created earlier still see the
            // configurations that SetCurrentConfiguration swaps in later.
            Func<Configuration> getCurrentConfiguration = () => CurrentConfiguration;
            Func<Configuration> getOriginalConfiguration = () => PreviousConfiguration;

            var modifyProperty = new ConfigurationModifyProperty<T>(getCurrentConfiguration, getOriginalConfiguration,
                                                                    propertyExpression, onUpdate);

            ConfigureModifyProperty(modifyProperty, groupProperty);

            return modifyProperty;
        }

        
        protected override Task SaveAsync()
        {
            if (ClassParameter.IsCreatingNew)
            {
                // This is the edited clone itself, not a copy, so its name is cleared before the
                // save page opens with an empty name.
                var configuration = CurrentConfiguration;
                configuration.Name = string.Empty;

                var parameters = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = configuration,
                    OnClose = OnCloseSaveAsPresetConfiguration
                };

                ShowModalViewModel<SaveConfigurationViewModel>(parameters);

                // Returns at once without waiting for the modal; closing this page happens in
                // OnCloseSaveAsPresetConfiguration.
                return Task.FromResult(true);
            }

            return base.SaveAsync();
        }

        /// <summary>
        /// The saved configuration argument is not used; the page cancels itself and then runs the
        /// caller's OnClose.
        /// </summary>
        private void OnCloseSaveAsPresetConfiguration(Models.Device.Configuration.Configuration obj)
        {
            if (ClassParameter.IsCreatingNew)
            {
                Cancel();
                ClassParameter.OnClose?.Invoke();
            }
        }

        public override void SelectBasisConfiguration()
        {
            if (ClassParameter.IsCreatingNew)
            {
                // Kept in a field so OnSelectBaseProfileClosed can read SelectedProfile after the
                // selection page sets it; the current configuration's type is passed as EsmxType.
                _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
                {
                    IsCurrentConfigurationShown = true,
                    Title = AppResources.Profiles,
                    OnSelect = OnSelectBaseProfileClosed,
                    EsmxType = CurrentConfiguration.Type
                };

                ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
            }
        }

        private Task<bool> OnSelectBaseProfileClosed()
        {
            // Both the previous and the current configuration are replaced, so the chosen profile
            // becomes the new baseline and earlier edits are dropped.
            SetCurrentConfiguration(_selectConfigurationViewModelParameters.SelectedProfile.Configuration);
            return Task.FromResult(true);
        }

        public override void Start()
        {
            base.Start();
            LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            // The configuration is set before IsReadOnly, and the switch-on level picker is shown
            // only when editing.
            SetCurrentConfiguration(ClassParameter.Configuration);
            IsReadOnly = ClassParameter.IsReadOnly;
            Title = IsReadOnly ? AppResources.Configuration : AppResources.ModifyConfiguration;
            IsSwitchOnLevelPickerVisible = !IsReadOnly;
        }

        private void SetCurrentConfiguration(Configuration configuration)
        {
            // The passed-in object stays untouched as the baseline that modify properties read as
            // the original, while edits land on the clone.
            PreviousConfiguration = configuration;
            CurrentConfiguration = configuration.Clone();
        }
    }
}
