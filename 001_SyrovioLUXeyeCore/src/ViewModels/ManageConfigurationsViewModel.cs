/*
 * Lists the stored configurations so the user can open, share or delete them, and creates a new
 * one through a chain of modal pages. First the device type is chosen, then a starting
 * configuration, then the editor opens with that configuration. Each step's parameter object is
 * kept in a field because the next step's close callback reads the choice made there. The list is
 * reloaded on every resume and again when the new-configuration editor closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewModels.ItemViewModels;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ManageConfigurationsViewModel : ListBaseViewModel<ConfigurationItemViewModel>
    {
        private readonly IConfigurationDataStore _configurationDataStore;
        private readonly IShareService _shareService;

        private SelectEsmxTypeViewModel.Parameter _selectEsmxTypeViewModelParameters;
        private Command _addNewConfigurationCommand;
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;

        public ManageConfigurationsViewModel(IUserDialogs userDialogs, IShareService shareService,
            IConfigurationDataStore configurationDataStore) : base(userDialogs)
        {
            Title = AppResources.MyConfigurations;
            _configurationDataStore = configurationDataStore;
            _shareService = shareService;

            // The date selector returns the same value for every item, so sorting by date leaves
            // no meaningful order; name is the useful key.
            Sortby = SortBy.Name;
            Items = new ObservableCollection<ConfigurationItemViewModel>();
        }

        public override void Resumed()
        {
            base.Resumed();
            // Reloads on every resume, so edits made on pages opened from here show up on return.
            Loaded();
        }

        protected override async Task<List<ConfigurationItemViewModel>> LoadAllFromDataStoreAsync()
        {
            var profiles = await _configurationDataStore.LoadAllAsync();
            // Each item gets this view model's select and click callbacks, so taps are routed back
            // to ClickItemAction.
            return profiles.Select(p => new ConfigurationItemViewModel(p, SelectItemAction, ClickItemAction)).ToList();
        }

        protected override System.Func<ConfigurationItemViewModel, string> ItemSortNameSelector => p => p.Name;

        protected override System.Func<ConfigurationItemViewModel, System.DateTime> ItemSortDateSelector => p => System.DateTime.MinValue;

        protected override string NoItemsAvailableTxt => AppResources.NoConfigurationAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoConfigurationAvailableForThisFilter;

        /// <summary>
        /// Created on first read and cached, so bindings always receive the same command instance.
        /// </summary>
        public ICommand AddNewConfigurationCommand => _addNewConfigurationCommand ?? (_addNewConfigurationCommand = new Command(SelectDeviceType));

        protected override async Task SendSelectedItemsAsync(List<ConfigurationItemViewModel> selectedItems)
        {
            var profiles = selectedItems.Select(vm => vm.Configuration).ToList();
            await _shareService.ShareProfilesAsync(profiles);
        }

        private void SelectDeviceType()
        {
            // Kept in a field because SelectStartConfiguration later reads the chosen EsmxType
            // from this object after the modal closes.
            _selectEsmxTypeViewModelParameters = new SelectEsmxTypeViewModel.Parameter(true)
            {
                OnClose = OnCloseSelectEsmxTypeView
            };
            this.ShowModalViewModel<SelectEsmxTypeViewModel>(_selectEsmxTypeViewModelParameters);
        }

        private void OnCloseSelectEsmxTypeView()
        {
            // Closing the type picker always moves on to the starting-configuration picker.
            SelectStartConfiguration();
        }

        private void SelectStartConfiguration()
        {
            // Stored so ShowNewConfiguration can read SelectedProfile after this picker closes;
            // the device type chosen in the previous step is passed along.
            _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
            {
                IsCurrentConfigurationShown = true,
                Title = AppResources.SelectTheStartingProfile,
                OnClose = ShowNewConfiguration,
                EsmxType = _selectEsmxTypeViewModelParameters.EsmxType
            };
            ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        private void ShowNewConfiguration()
        {
            // The editor starts from the configuration of the selected profile and reloads the
            // list when it closes.
            this.ShowViewModel<ConfigurationViewModel>(new ConfigurationBaseViewModel.Parameter(true)
            {
                Configuration = _selectConfigurationViewModelParameters.SelectedProfile.Configuration,
                OnClose = () => Loaded(),
                IsCreatingNew = true
            });
        }

        /// <summary>
        /// Opens the configuration in the editor; Resumed reloads the list on return.
        /// </summary>
        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            ShowViewModel<ConfigurationViewModel>(new ConfigurationBaseViewModel.Parameter(false)
            {
                Configuration = ((ConfigurationItemViewModel)selItemViewModel).Configuration
            });
        }

        protected override Task RemoveItemFromDataStoreAsync(ConfigurationItemViewModel item)
        {
            // Only the stored configuration is removed here; the shown item list is not touched.
            return _configurationDataStore.RemoveAsync(item.Configuration);
        }
    }
}
