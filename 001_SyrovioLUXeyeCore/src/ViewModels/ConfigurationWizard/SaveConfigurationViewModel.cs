/*
 * Lets the user name, describe and store a configuration handed in through a Parameter, then
 * returns the saved configuration through the parameter's OnClose callback. Start must run first:
 * it binds the parameter that every property reads through and builds the two reserved-value lists
 * that saving checks against. The name and description commands prompt through RequestInputAsync
 * and write through the Name and Description setters, which normalize the text. SaveCommand runs
 * SaveConfigurationAsync, which validates and then inserts a new record, or, after the user
 * confirms, overwrites the stored one with the same name through OverwriteConfigurationAsync; both
 * paths close the view and invoke OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;
using System.Collections;

namespace Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard
{
    public class SaveConfigurationViewModel : ConnectionBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Supplies the preset configurations for the reserved-name list and receives the lookup,
        /// insert and overwrite calls.
        /// </summary>
        private readonly IConfigurationDataStore _configDataStore;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set only in Start; Configuration, and through it Name and Description, dereference this
        /// field, so none of them can be read before Start binds a Parameter.
        /// </summary>
        private Parameter _parameter;
        /// <summary>
        /// Cached so that SaveConfigurationAsync can call ChangeCanExecute on the same instance the
        /// view is bound to; SaveCommand creates it on first read.
        /// </summary>
        private Command _saveCommand;

        #endregion

        #region Constructors

        public SaveConfigurationViewModel(IUserDialogs userDialogs,
            IConfigurationDataStore configDataStore)
        {
            _configDataStore = configDataStore;
            _userDialogs = userDialogs;

            Title = AppResources.SaveConfigurationAs;
        }


        #endregion

        #region Properties

        private Configuration Configuration => _parameter.Configuration;

        public string Name
        {
            get
            {
                return Configuration.Name;
            }
            set
            {
                var oldName = Configuration.Name;
                if (oldName == value)
                {
                    return;
                }

                // The stored value is whatever NormalizeNameString returns for the old and new
                // text, so it may differ from what was assigned; the notifications below let the
                // bound view show the stored text.
                oldName = Utils.Utils.NormalizeNameString(oldName, value);
                Configuration.Name = oldName;
                RaisePropertyChanged(() => Name);
                // IsNameValid is computed from Name, so it is re-raised whenever Name changes.
                RaisePropertyChanged(() => IsNameValid);
            }
        }

        public bool IsNameValid => Name != string.Empty;

        public string Description
        {
            get
            {
                return Configuration.Description;
            }
            set
            {
                var oldDescription = Configuration.Description;
                if (oldDescription == value)
                {
                    return;
                }
                // As with Name, the stored description is the normalized result, not necessarily
                // the assigned value.
                oldDescription = Utils.Utils.NormalizeDescriptionString(oldDescription, value);
                Configuration.Description = oldDescription;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Filled in Start from the preset configurations of the same Type. Each preset adds both
        /// its raw name and the localized string for that name, so the save is rejected if Name
        /// equals either one.
        /// </summary>
        private List<string> NotAllowedConfigurationNames { get; set; }

        /// <summary>
        /// Filled in Start with the name of every ProfileType member; a description equal to one of
        /// them is cleared in Start and rejected on save.
        /// </summary>
        private List<string> NotAllowedDescriptionNames { get; set; }

        #endregion

        #region Commands

        public ICommand SaveCommand
            => _saveCommand ?? (_saveCommand = new Command(async () => await SaveConfigurationAsync(), () => !IsBusy));

        public ICommand ChangeNameCommand => new Command(async () =>
        {
            var config = new PromptConfig
            {
                Text = Name,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder,
            };

            // 16 is the name length limit; RequestInputAsync rewrites config.Text in place, so
            // config.Text holds the accepted text once the prompt is confirmed.
            var itConfirmed = await RequestInputAsync(config, 16);
            if (itConfirmed)
            {
                Name = config.Text;
            }
        });

        public ICommand ChangeDescriptionCommand =>
            new Command(async () =>
            {
                var config = new PromptConfig
                {
                    Text = Description,
                    Title = AppResources.Description,
                    CancelText = AppResources.Cancel,
                    InputType = InputType.Default,
                    OkText = AppResources.Ok,
                    Message = AppResources.AddDescriptionMessage,
                    Placeholder = AppResources.DescriptionPlaceHolder
                };

                // Descriptions are capped at 64 characters and read back from config.Text after
                // confirmation.
                var itConfirm = await RequestInputAsync(config, 64);
                if (itConfirm)
                {
                    Description = config.Text;
                }
            });


        public bool IsModal => true;

        #endregion

        #region Methods

        /// <summary>
        /// SelectMany flattens the two-element array built for each preset, so n presets yield 2n
        /// entries, duplicates included.
        /// </summary>
        private List<string> GetNotAllowedConfigurationNames()
        {
            Func<Configuration, IEnumerable<string>> func =
                configuration =>
            {
                var name = configuration.Name;
                return new[] { name, LocalizationService.GetString(name) };
            };

            return _configDataStore.GetPresetConfigurations(Configuration.Type).SelectMany(func).ToList();
        }

        /// <summary>
        /// Reopens the prompt until the user either cancels or confirms text that needs no change.
        /// Each confirmed entry is first reduced to supported ASCII. If it then exceeds maxSize, it
        /// is truncated and shown again; if the reduction altered it, the cleaned text is shown
        /// again for review. Example with maxSize 16: a 20-character ASCII entry is cut to its
        /// first 16 characters and the prompt reopens; confirming those 16 unchanged passes both
        /// checks and returns true. Only Cancel returns false.
        /// </summary>
        private async Task<bool> RequestInputAsync(PromptConfig config, int maxSize)
        {
            var confirmed = true;
            while (true)
            {
                var userInput = await _userDialogs.PromptAsync(config);
                if (!userInput.Ok)
                {
                    confirmed = false;
                    break;
                }
                config.Text = Utils.Utils.GetOnlyAsciiSuportedString(userInput.Text);
                if (config.Text.Length > maxSize)
                {
                    config.Text = config.Text.Substring(0, maxSize);
                    continue;
                }

                if (config.Text != userInput.Text)
                {
                    //user changes the selected string to replace not supported characters
                    continue;
                }
                break;
            }
            return confirmed;
        }

        private async Task SaveConfigurationAsync()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                // Re-evaluates SaveCommand's CanExecute so the button reflects IsBusy at once.
                _saveCommand?.ChangeCanExecute();
                string error = null;

                // Checks run in order and stop at the first failure: empty name, reserved preset
                // name, reserved profile-type description, then the store's CanSaveAsync.
                if (Name == string.Empty)
                {
                    error = AppResources.MandatoryFieldsError;
                }
                else if (NotAllowedConfigurationNames.Contains(Name))
                {
                    error = AppResources.NotAllowedConfigurationName;
                }
                else if (NotAllowedDescriptionNames.Contains(Description))
                {
                    error = AppResources.NotAllowedConfigurationDescription;
                }
                else
                {
                    var canBeOverWritten = await _configDataStore.CanSaveAsync(Configuration);
                    // A false result is handled as a name clash: the user is asked whether to
                    // overwrite, and whatever the answer, this method returns here without
                    // inserting.
                    if (!canBeOverWritten)
                    {
                        var userResponse = await
                            _userDialogs.ConfirmAsync(AppResources.OverwriteConfiguration,
                                AppResources.NameAlreadyExists, AppResources.Yes, AppResources.No);
                        if (userResponse)
                        {
                            // Awaited so IsBusy stays set until the overwrite completes and its
                            // exceptions reach the catch block below.
                            await OverwriteConfigurationAsync();
                        }

                        return;
                    }
                }


                if (error != null)
                {
                    // A validation failure only shows an alert; the view stays open so the user
                    // can edit and save again.
                    await _userDialogs.AlertAsync(error);
                }
                else
                {
                    _userDialogs.ShowLoading(AppResources.PleaseWait);

                    // This substitution happens only on the insert path;
                    // OverwriteConfigurationAsync saves SwitchOffDelayTime as it is.
                    if (Configuration.SwitchOffDelayTime == 32767)
                    {
                        Configuration.SwitchOffDelayTime = 900;
                    }

                    await _configDataStore.InsertAsync(Configuration);
                    _userDialogs.HideLoading();
                    // Cancel closes the view before OnClose hands the saved configuration back to
                    // the caller.
                    Cancel();
                    _parameter?.OnClose?.Invoke(Configuration);
                }
            }
            catch (Exception exception)
            {
                // Failures from the checks, the insert or the overwrite all end here: the loading
                // indicator is hidden in case it was shown, the error is tracked and traced, and a
                // timed error message is shown.
                _userDialogs.HideLoading();
                Track.TrackError(exception, GetType().Name, "SaveConfigurationAsync");
                Mvx.Trace(exception.Message);
                _userDialogs.ShowError(AppResources.SaveConfigurationError, 2000);
            }
            finally
            {
                IsBusy = false;
                _saveCommand?.ChangeCanExecute();
            }
        }

        private async Task OverwriteConfigurationAsync()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            var config = Configuration;
            // The stored record with the same name supplies the Id that SaveOrUpdateAsync
            // receives; if LoadAsync returns null, reading Id throws and the caller's catch shows
            // the save error.
            config.Id = (await _configDataStore.LoadAsync(Configuration.Name)).Id;
            await _configDataStore.SaveOrUpdateAsync(Configuration);
            _userDialogs.HideLoading();

            Cancel();
            _parameter?.OnClose?.Invoke(Configuration);
        }

        public override void Start()
        {
            base.Start();
            // Without a Parameter the view closes at once and both reserved lists stay unset.
            _parameter = ClassParameter as Parameter;

            if (_parameter == null)
            {
                Cancel();
                return;
            }

            NotAllowedConfigurationNames = GetNotAllowedConfigurationNames();

            NotAllowedDescriptionNames = Enum.GetValues(typeof(ProfileType)).Cast<ProfileType>().Select(profileType => profileType.ToString()).ToList();
            // A description equal to a profile-type name would fail the save check, so it is
            // cleared up front.
            if (NotAllowedDescriptionNames.Contains(Description))
            {
                Description = string.Empty;
            }
        }

        #endregion

        #region Parameter

        /// <summary>
        /// Created by the caller and shared with it: Configuration is the object edited and saved,
        /// and OnClose receives it after a successful insert or overwrite.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Configuration Configuration { set; get; }

            public Action<Configuration> OnClose { set; get; }
        }

        #endregion
    }
}
