/*
 * Builds the storage menu as a list of items built in code, each of which navigates to another
 * screen when tapped. Test users also get a data-generator item that opens an action sheet. The
 * chosen button's text selects which database helper runs under an indeterminate progress dialog,
 * and the outcome is reported as a success or error toast. A separate command opens the backup
 * screen.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class StorageViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        ICommand _startBackUpCommand;

        /// <summary>
        /// These labels serve both as action-sheet button text and as the switch case keys in
        /// GenerateFakeDataAsync, so changing one changes both.
        /// </summary>
        const string Add5Commissionings = "Generate 5 Commissioning";
        const string Add5Configurations = "Generate 5 Configurations";
        const string Add5Devices = "Generate 5 Devices";
        const string AddProjectWith5Devices = "Generate Project with 5 Devices";
        const string CleanAllStorage = "Delete all Data";

        public StorageViewModel(IUserDialogs userDialogs, IUserService userService)
        {
            Title = AppResources.Storage;
            _userDialogs = userDialogs;
            // Every user gets these five entries; only test users get a sixth.
            StorageItems = new List<ListItemViewModel>
            {
                new ListItemViewModel(null, null)
                {
                    Name = AppResources.StorageTitleListOfDevices,
                    Description = AppResources.StorageDescriptionListOfDevices,
                    ItemIconSource = "deviceslist.png",
                    ClickItemAction = item => ShowViewModel<DevicesListViewModel>()
                },
                new ListItemViewModel(null, null)
                {
                    Name = AppResources.MyConfigurations,
                    Description = AppResources.ConfigurationsListDescription,
                    ItemIconSource = "configurations.png",
                    ClickItemAction = item => ShowViewModel<ManageConfigurationsViewModel>()
                },
                new ListItemViewModel(null, null)
                {
                    Name = AppResources.StorageTitleProjects,
                    Description = AppResources.StorageDescriptionProjects,
                    ItemIconSource = "group.png",
                    ClickItemAction = item => ShowViewModel<ProjectsListViewModel>()
                },
                new ListItemViewModel(null, null)
                {
                    Name = AppResources.StorageTitleCommissioningHistory,
                    Description = AppResources.StorageDescriptionCommissioningHistory,
                    ItemIconSource = "commissioninghistory.png",
                    ClickItemAction = item => ShowViewModel<CommissioningsListViewModel>(new CommissioningsListViewModel.Parameter(false){IsSelectable = false})
                },
                new ListItemViewModel(null, null)
                {
                    Name = AppResources.StorageTitleReporting,
                    Description = AppResources.StorageDescriptionReporting,
                    ItemIconSource = "report.png",
                    ClickItemAction = item => ShowViewModel<ReportsViewModel>()
                }
            };

            // Non-test users stop here, so the generator item below is added only for test users.
            if (!userService.IsTestUser)
                return;

            StorageItems.Add(new ListItemViewModel(null, null)
                {
                    Name = AppResources.GenerateDatabaseForTesting,
                    Description = AppResources.GenerateDatabaseDescription,
                    ItemIconSource = "generatedata.png",
                    ClickItemAction = async item =>
                    {
                        await GenerateFakeDataAsync();
                    }
                });
        }

        /// <summary>
        /// Awaits the user's pick, then runs the matching helper inside a progress dialog that is
        /// disposed when the using block ends. Choosing Cancel returns the cancel text, which
        /// matches no case, so the dialog closes at once and the success toast shows that text. Any
        /// exception from a helper is shown as an error toast and traced.
        /// </summary>
        private async Task GenerateFakeDataAsync()
        {
            // The delete option is passed as the destructive button and the other four as ordinary
            // buttons.
            var action = await _userDialogs.ActionSheetAsync("Generate Data", "Cancel", CleanAllStorage, CancellationToken.None, Add5Devices, Add5Configurations, Add5Commissionings, AddProjectWith5Devices);
            try
            {
                using (_userDialogs.Progress(new ProgressDialogConfig() { Title = "DB operation in progress...", AutoShow = true, IsDeterministic = false }))
                {
                    switch (action)
                    {
                        case CleanAllStorage:
                            await DatabaseUtils.ClearDataBaseAsync();
                            break;
                        // This case returns from inside the using block, so the dialog still
                        // closes but the success toast below is skipped; a false result from the
                        // generator shows an error toast instead.
                        case Add5Commissionings:
                            var result =  await DatabaseUtils.GenerateCommissionings(5);
                            await Task.Delay(10);
                            if (!result)
                            {
                                _userDialogs.ShowError("Add some devices before", 2000);
                            }
                            return;
                        case Add5Configurations:
                            await DatabaseUtils.GenerateConfigurations(5);
                            break;
                        case Add5Devices:
                            await DatabaseUtils.GenerateDevices(5);
                            break;
                        case AddProjectWith5Devices:
                            await DatabaseUtils.GenerateProjectWithDevices(5);
                            break;
                    }
                }
                // Reached for every case that breaks out of the switch, and for a pick that
                // matches no case.
                await Task.Delay(10);
                _userDialogs.ShowSuccess(action, 2000);
            }
            catch (Exception e)
            {
                _userDialogs.ShowError(e.Message, 2000);
                MvvmCross.Platform.Mvx.Trace(e.Message);
            }
        }

        public List<ListItemViewModel> StorageItems { get; }

        /// <summary>
        /// Created on first access and cached in the field, so bindings always get the same command
        /// instance.
        /// </summary>
        public virtual ICommand StartBackUpCommand => _startBackUpCommand ?? (_startBackUpCommand = new Xamarin.Forms.Command(() => ShowViewModel<BackUpViewModel>()));
    }
}
