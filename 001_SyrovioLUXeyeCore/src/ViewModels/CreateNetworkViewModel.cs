namespace Syrovio.LUXeye.Core.ViewModels
{
    using Acr.UserDialogs;
    using MvvmCross.Platform;
    using global::Syrovio.LUXeye.Core.Models.Device;
    using global::Syrovio.LUXeye.Core.Resources;
    using global::Syrovio.LUXeye.Core.Utils;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Collects a name and description for a new network, then opens
    /// AddControllerToNetworkViewModel. Name and Description read and write
    /// ActiveController.Network directly.
    /// </summary>
    public class CreateNetworkViewModel : ConnectionBaseViewModel
    {
        #region Fields

        private readonly IUserDialogs _userDialogs;
        private Parameter _parameter;

        private ICommand _addNewControllerCommand;

        #endregion

        #region Properties
        public Network Network
        {
            get { return ActiveController.Network; }
        }

        public string Name
        {
            get { return Network.Name; }
            set
            {
                Network.Name = value;
                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => IsNameValid);
            }
        }

        public bool IsNameValid => Name != string.Empty;

        public string Description
        {
            get { return Network.Description; }
            set
            {
                Network.Description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        #endregion

        #region Commands

        public ICommand AddNewControllerCommand
        {
            get { return _addNewControllerCommand ?? (_addNewControllerCommand = new Command(AddNewControllerAsync)); }
        }

        #endregion

        #region Constructor
        public CreateNetworkViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            Title = AppResources.CreateNetwork;
            // ActiveController must already be set when this is constructed, because the default
            // name is written straight onto its network.
            Network.Name = AppResources.MyNetwork;
        }
        #endregion

        #region Private Methods

        private async void AddNewControllerAsync()
        {
            try
            {
                // A tap while busy returns without doing anything.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // Only an empty string counts as a missing name here.
                if (Name == string.Empty)
                {
                    await _userDialogs.AlertAsync(AppResources.MandatoryFieldsError);
                    return;
                }

                ShowViewModel<AddControllerToNetworkViewModel>(null);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, "AddNewControllerAsync");
                Mvx.Trace(ex.Message);
                _userDialogs.ShowError(AppResources.SaveConfigurationError);
            }
            finally
            {
                IsBusy = false;
            }

        }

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
                Placeholder = AppResources.NamePlaceHolder
            };
            bool ok = await RequestInputAsync(config, 16);

            if (ok)
            {
                Name = config.Text;
            }
        });

        public ICommand ChangeDescriptionCommand => new Command(async () =>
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
            bool ok = await RequestInputAsync(config, 64);
            if (ok)
            {
                Description = config.Text;
            }
        });

        public bool IsModal
        {
            get { return true; }
        }

        /// <summary>
        /// Reopens the prompt until the user cancels or enters text that needs no change. If
        /// filtering or truncation changed the text, the prompt reopens pre-filled with the
        /// corrected value for the user to confirm. For example, with maxSize 16 a 20-character
        /// entry comes back as its first 16 characters. On true, the accepted value is in
        /// config.Text.
        /// </summary>
        private async Task<bool> RequestInputAsync(PromptConfig config, int maxSize)
        {
            bool ok;
            while (true)
            {
                var result = await _userDialogs.PromptAsync(config);
                ok = result.Ok;
                if (!ok)
                {
                    return false;
                }
                else
                {
                    config.Text = Utils.Utils.GetOnlyAsciiSuportedString(result.Text);

                    if (config.Text.Length > maxSize)
                    {
                        config.Text = config.Text.Substring(0, maxSize);
                        // Truncated text is shown again rather than accepted silently.
                        continue;
                    }
                    else if (config.Text != result.Text)
                    {
                        // Text that lost characters in ASCII filtering is also shown again for
                        // confirmation.
                        continue;
                    }
                }
                break;
            }
            return true;
        }

        public override void Start()
        {
            base.Start();

            _parameter = ClassParameter as Parameter;

            // Without a Parameter the view closes itself straight away.
            if (_parameter == null)
            {
                Cancel();
            }

        }

        #endregion

        #region ViewModelParameter

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Action<Network> OnClose { get; set; }

        }

        #endregion
    }
}
