/*
 * Shows one network passed in through Parameter. Its controllers become a list of
 * NetworkDeviceViewModel items, and its name and description can be edited. Start must run first,
 * because it stores the Parameter and builds the Controllers collection that IsInNetwork and the
 * list binding read. Each edit prompts the user, cuts the text to 16 characters for the name or 64
 * for the description, and writes it through NameParam or DescriptionParam. Tapping a controller
 * opens the peripherals screen for it. The create command opens CreateNetworkViewModel with an
 * OnClose handler attached.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class NetworkViewModel : ConnectionBaseViewModel
    {
        #region Fields
        private readonly IUserDialogs _userDialogs;

        private ObservableCollection<NetworkDeviceViewModel> _controllers;
        private NetworkDeviceViewModel _selectedController;
        private bool _isVisibleHelpDescription;

        #region Commands
        private ICommand _showHelpCommand;
        private ICommand _createNewNetworkCommand;
        private ICommand _editNetworkNameCommand;
        private ICommand _editNetworkDescriptionCommand;
        #endregion

        #endregion

        #region Properties
        public bool IsInNetwork
        {
            // Controllers stays null until FillNetworkDetails creates it, so this property only
            // has meaning after Start.
            get { return Controllers.Count > 0; }
        }

        public string NetworkName
        {
            // The null-conditional chain yields null when no parameter or network was supplied.
            get { return Parameters?.Network?.Name; }
            set
            {
                // Only a different value is written and announced, so assigning the current name
                // does nothing.
                if (value != Parameters?.Network?.Name)
                {
                    if (IsNetworkNameValid(value))
                    {
                        // The value is written through NameParam.SetAsync rather than by assigning
                        // Name, and the getter reads it back from Network.Name.
                        Parameters?.Network?.NameParam.SetAsync(value);
                    }

                    RaisePropertyChanged(() => NetworkName);
                }
            }
        }

        private bool IsNetworkNameValid(string value)
        {
            return true;
        }

        public string NetworkDescription
        {
            get { return Parameters?.Network?.Description; }
            set
            {
                if (value != Parameters?.Network?.Description)
                {
                    if (IsNetworkNameValid(value))
                    {
                        Parameters?.Network?.DescriptionParam.SetAsync(value);
                    }
                    RaisePropertyChanged(() => NetworkDescription);
                }
            }
        }

        public ObservableCollection<NetworkDeviceViewModel> Controllers
        {
            get { return _controllers; }
            set
            {
                _controllers = value;
                RaisePropertyChanged(() => Controllers);
            }
        }

        public NetworkDeviceViewModel SelectedController
        {
            get { return _selectedController; }
            set
            {
                // A null from the binding is ignored, so once an item is selected, this setter
                // cannot clear the selection.
                if (value == null)
                    return;

                // The previous item is deselected before the new one is marked, so through this
                // setter only one item holds the selected state.
                _selectedController?.SetSelected(false);

                _selectedController = value;

                _selectedController?.SetSelected(true);

                RaisePropertyChanged(() => SelectedController);
            }
        }

        public bool IsVisibleHelpDescription
        {
            get { return _isVisibleHelpDescription; }
            set
            {
                _isVisibleHelpDescription = value;
                RaisePropertyChanged(() => IsVisibleHelpDescription);
            }
        }

        public ICommand ShowHelpCommand
        {
            get { return _showHelpCommand ?? (_showHelpCommand = new Command(ShowHelp)); }
        }

        public ICommand CreateNewNetworkCommand
        {
            get { return _createNewNetworkCommand ?? (_createNewNetworkCommand = new Command(CreateNewNetwork)); }
        }

        public ICommand EditNetworkNameCommand
        {
            // The command is created lazily and cached, and the lambda discards the bool result of
            // the edit.
            get { return _editNetworkNameCommand ?? (_editNetworkNameCommand = new Command(async () => await OnEditNetworkNameAsync())); }
        }

        public Parameter Parameters { get; set; }

        public ICommand EditNetworkDescriptionCommand
        {
            get { return _editNetworkDescriptionCommand ?? (_editNetworkDescriptionCommand = new Command(async () => await OnEditNetworkDescriptionAsync())); }
        }
        #endregion

        #region Constructor
        public NetworkViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            Title = AppResources.Network;
        }
        #endregion

        #region Overrides
        public override void Start()
        {
            base.Start();

            // The as-cast leaves Parameters null when the parameter is missing or of another type.
            // FillNetworkDetails then does nothing and Controllers stays null.
            Parameters = ClassParameter as Parameter;

            FillNetworkDetails();
        }
        #endregion

        #region Private Methods
        void FillNetworkDetails()
        {
            if (Parameters != null)
            {
                // An existing collection is cleared rather than replaced, so views bound to that
                // instance see the refresh without a Controllers change notification.
                if (Controllers == null)
                {
                    Controllers = new ObservableCollection<NetworkDeviceViewModel>();
                }
                else
                {
                    Controllers.Clear();
                }

                if (Parameters != null)
                {
                    // This loop requires Parameters.Network and its Controllers list to be
                    // non-null.
                    foreach (var controller in Parameters.Network.Controllers)
                    {
                        // Each controller is wrapped with the select and click callbacks below, so
                        // taps on list items reach this view model.
                        Controllers.Add(new NetworkDeviceViewModel(controller, SelectZigbeeControllerAction, ClickZigbeeControllerAction, true));
                    }
                }

                // The rebuilt list is ordered by IsCurrentConnectedDevice using the collection's
                // Sort extension.
                Controllers.Sort(x => x.IsCurrentConnectedDevice, true);
            }
        }


        private async void ClickZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
           // The cast assumes the item is a NetworkDeviceViewModel, which holds for every item
           // built in FillNetworkDetails. It loads that controller's peripherals, passing false.
           await ((NetworkDeviceViewModel)listItemViewModel).ZigBeeController.LoadPeripheralsAsync(false);
        }

        private void SelectZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
        }

        public void OnSelected(ListItemViewModel item)
        {
        }

        public void OnClick(ListItemViewModel item)
        {
            var controlerItem = item as NetworkDeviceViewModel;

            // The peripherals screen is opened non-modally.
            var parameter = new PeripheralsViewModel.Parameter(false);

            // Navigation happens even when the item is not a NetworkDeviceViewModel. In that case
            // the parameter carries no controller.
            if (controlerItem!=null)
            {
                parameter.ZigBeeController = controlerItem.ZigBeeController;
            }

            ShowViewModel<PeripheralsViewModel>(parameter);
        }

        private void ShowHelp()
        {
            IsVisibleHelpDescription = !IsVisibleHelpDescription;
        }

        private void CreateNewNetwork()
        {
            // The create screen is opened non-modally, and its OnClose is wired to the handler
            // below before navigating.
            var newParam = new CreateNetworkViewModel.Parameter(false);
            newParam.OnClose += OnCloseCreateNetworkView;
            ShowViewModel<CreateNetworkViewModel>(newParam);
        }

        private void OnCloseCreateNetworkView(Network network)
        {
        }

        protected virtual async Task<bool> OnEditNetworkNameAsync()
        {
            var config = new PromptConfig
            {
                Text = NetworkName,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder
            };

            var result = await _userDialogs.PromptAsync(config);
            // Cancelling, or confirming an empty or null entry, returns false and leaves the name
            // unchanged.
            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                var newName = result.Text;
                // For example, a 20-character entry is stored as its first 16 characters.
                if (newName.Length > 16)
                {
                    newName = result.Text.Substring(0, 16);
                }

                NetworkName = newName;
                // The setter raises a change only when the value differs, so this extra
                // notification refreshes the binding even when the same name was entered.
                RaisePropertyChanged(() => NetworkName);
                return true;
            }

            return false;
        }

        protected virtual async Task<bool> OnEditNetworkDescriptionAsync()
        {
            var config = new PromptConfig
            {
                Text = NetworkDescription,
                Title = AppResources.Description,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddDescriptionMessage,
                Placeholder = AppResources.DescriptionPlaceHolder
            };

            var result = await _userDialogs.PromptAsync(config);
            // This follows the same flow as the name edit, with a 64-character cap. The value
            // still goes through the NetworkDescription setter and its IsNetworkNameValid check.
            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                var newName = result.Text;
                if (newName.Length > 64)
                {
                    newName = result.Text.Substring(0, 64);
                }

                NetworkDescription = newName;
                RaisePropertyChanged(() => NetworkDescription);
                return true;
            }

            return false;
        }
        #endregion

        #region Nested Objects
        public enum DeviceNetworkState
        {
            /// <summary>
            /// The explicit integers fix each state's numeric value.
            /// </summary>
            FullySync = 0,
            ListenOnly = 1,
            ShareOnly = 2,
        }
        #endregion

        #region ViewModelsParameters
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            /// <summary>
            /// This is the network the screen shows. FillNetworkDetails and the name and
            /// description properties read it.
            /// </summary>
            public Network Network { get; set; }
        }
        #endregion

    }
}
