/*
 * Loads the page of each view model the app navigates to through the registered
 * IMvxFormsPageLoader, as a navigation would. A demo DALI controller is active, so pages that read
 * the controller have one. Each entry pairs a view model type with the parameter its screen needs.
 * That parameter is put into BaseViewModel.MemoryCache under the type name before loading. A
 * failed load is rethrown with the view model's name. A successful load must give a page named
 * like the view model, with View in place of ViewModel, bound to an instance of that view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.CommissioningFilter;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewModels.Testing;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class PageLoaderTests
    {
        // Every screen the app navigates to: the page loader finds its page by the view model's
        // name, loads the page's XAML and binds it to the view model, which gets the parameter its
        // callers pass. Runs on the admin app with a demo DALI device connected.
        [Fact]
        public void EveryNavigatedViewModelGetsItsPage()
        {
            AppHarness.Start();
            var controllerManager = Mvx.Resolve<ILuxEyeControllerManager>();
            // Demo mode supplies the ActiveController whose DeviceInfo, Network and
            // ParameterFactory several parameters below are built from.
            controllerManager.EnableDemoMode(EsmxType.Dali);
            // Lets the switch to demo mode finish on the main loop before ActiveController is
            // read.
            AppHarness.Idle();

            var controller = controllerManager.ActiveController;
            // The first DALI preset; save-as gets a Clone, a separate object from the one handed
            // to ConfigurationViewModel.
            var configuration = Mvx.Resolve<IConfigurationDataStore>().GetPresetConfigurations(EsmxType.Dali).First();
            // An empty device list; the same project goes to ProjectViewModel,
            // ProjectDevicesListViewModel and SelectProjectViewModel.
            var project = new Project { Name = "Hall", CreationDate = DateTime.Now, Devices = new List<DeviceInfo>() };
            // Built on the demo controller's ParameterFactory, as is the Peripheral further down.
            var zigBeeController = new ZigBeeController(controller.ParameterFactory, 0);
            // This view model is reached only by its name, so its nested Parameter is made by
            // reflection with one false argument, and its NotificationList is set the same way.
            var notifications = NewParameter("NotificationInfoViewModel", false);
            notifications.GetType().GetProperty("NotificationList").SetValue(notifications, new List<string> { "Lamp failure" });
            // Null means the screen is loaded with no parameter, and OnClose gets a do-nothing
            // action. The index initialisers overwrite, so a type listed twice keeps only its last
            // parameter and is checked once.
            var screens = new Dictionary<Type, BaseViewModelParameter>
            {
                [typeof(MasterDetailViewModel)] = null,
                [typeof(HomeViewModel)] = null,
                [typeof(AgreementViewModel)] = new AgreementViewModel.Parameter(true),
                [typeof(PrivacyAgreementViewModel)] = new PrivacyAgreementViewModel.Parameter(true),
                [typeof(TermsOfUseViewModel)] = new TermsOfUseViewModel.Parameter(true),
                [typeof(AboutViewModel)] = null,
                [typeof(LicencesViewModel)] = null,
                [typeof(UserDetailsViewModel)] = new UserDetailsViewModel.Parameter(true),
                [typeof(SearchingDeviceViewModel)] = new SearchingDeviceViewModel.Parameter(true) { OnClose = () => { } },
                [typeof(AvailableDevicesListViewModel)] = null,
                [typeof(SelectEsmxTypeViewModel)] = new SelectEsmxTypeViewModel.Parameter(true) { OnClose = () => { } },
                [typeof(SettingsViewModel)] = null,
                [typeof(LanguageViewModel)] = null,
                [typeof(ErrorsFilterListViewModel)] = null,
                [typeof(DevicePasswordViewModel)] = null,
                [typeof(MainTestViewModel)] = null,
                [typeof(CurrentConfigurationViewModel)] = null,
                [typeof(ConfigurationViewModel)] = new ConfigurationBaseViewModel.Parameter(false) { Configuration = configuration },
                [typeof(SelectConfigurationViewModel)] = new SelectConfigurationViewModel.Parameter(true) { Title = "Profiles", EsmxType = EsmxType.Dali },
                [typeof(SaveConfigurationViewModel)] = new SaveConfigurationViewModel.Parameter(true) { Configuration = configuration.Clone() },
                [typeof(SwitchOnLevelViewModel)] = null,
                [typeof(AdvancedLightCalibrationViewModel)] = new AdvancedLightCalibrationViewModel.Parameter(false),
                [typeof(AdvancedLightCalibrationLuxEyeSViewModel)] = new AdvancedLightCalibrationLuxEyeSViewModel.Parameter(false) { SwitchOnLimit = 80, SwitchOffLimit = 90 },
                [ViewModel("UpdateFirmwareViewModel")] = NewParameter("UpdateFirmwareViewModel"),
                [typeof(TroubleshootingViewModel)] = new TroubleshootingViewModel.Parameter(true) { TroubleshootingOptionViewModels = new List<TroubleshootingOptionViewModel> { new TroubleshootingOptionViewModel { Title = "Led" } } },
                [typeof(NoDaliTroubleshootingViewModel)] = null,
                [ViewModel("DaliShortcutTroubleshootingViewModel")] = null,
                [typeof(StorageViewModel)] = null,
                [typeof(BackUpViewModel)] = null,
                [typeof(ManageConfigurationsViewModel)] = null,
                [typeof(DevicesListViewModel)] = null,
                [typeof(CommissioningsListViewModel)] = new CommissioningsListViewModel.Parameter(false) { IsSelectable = false },
                [typeof(CommissioningFilterViewModel)] = null,
                [ViewModel("NotificationInfoViewModel")] = notifications,
                [typeof(ProjectsListViewModel)] = null,
                [typeof(ProjectViewModel)] = new ProjectViewModel.Parameter(true) { Project = project, ViewMode = ViewMode.Create, Title = "Project" },
                [typeof(DeviceInfoViewModel)] = new DeviceInfoViewModel.Parameter(false) { DeviceInfo = controller.DeviceInfo, IsReadOnly = false },
                [typeof(ProjectDevicesListViewModel)] = new ProjectDevicesListViewModel.Parameter(project, false),
                [typeof(SelectProjectViewModel)] = new SelectProjectViewModel.Parameter(false) { Projects = new List<Project> { project } },
                [typeof(SelectDeviceViewModel)] = new SelectDeviceViewModel.Parameter(false) { Devices = new List<DeviceInfo> { controller.DeviceInfo } },
                [typeof(SelectCommissioningsViewModel)] = new SelectCommissioningsViewModel.Parameter(false),
                [typeof(ReportsViewModel)] = null,
                [typeof(CommissioningsReportViewModel)] = new CommissioningsReportViewModel.Parameter(false),
                [typeof(DeviceStatusReportViewModel)] = new DeviceStatusReportViewModel.Parameter(false),
                [typeof(PasswordsReportViewModel)] = new PasswordsReportViewModel.Parameter(false),
                [typeof(NetworkViewModel)] = new NetworkViewModel.Parameter(false) { Network = controller.Network },
                [typeof(CreateNetworkViewModel)] = new CreateNetworkViewModel.Parameter(false),
                [typeof(AddControllerToNetworkViewModel)] = null,
                [typeof(PeripheralsViewModel)] = new PeripheralsViewModel.Parameter(false) { ZigBeeController = zigBeeController },
                [typeof(PeripheralViewModel)] = new PeripheralViewModel.Parameter(false) { Peripheral = new Peripheral(controller.ParameterFactory, 0, 1) },
            };

            // The loader the app registered, so each page is found by the app's own lookup by
            // name.
            var loader = Mvx.Resolve<IMvxFormsPageLoader>();
            foreach (var screen in screens)
            {
                // BaseViewModel.ShowViewModel hands the parameter over this way.
                BaseViewModel.MemoryCache[screen.Key.Name] = screen.Value;

                Page page;
                try
                {
                    // The request carries only the type; the parameter reaches the view model
                    // through the MemoryCache entry set just above.
                    page = loader.LoadPage(new MvxViewModelRequest(screen.Key, null, null, MvxRequestedBy.Unknown));
                    // Up to 50 ms of main-loop work runs inside the try, so a throw from work
                    // queued while loading is reported with the screen's name.
                    MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(50));
                }
                catch (Exception e)
                {
                    // Wraps the error so the failing screen is named, with the original kept as
                    // the inner exception.
                    throw new Exception("Loading the page of " + screen.Key.Name + " failed", e);
                }

                Assert.NotNull(page);
                // For example, AboutViewModel must load a page of type AboutView; a page of any
                // other name fails here.
                Assert.Equal(screen.Key.Name.Replace("ViewModel", "View"), page.GetType().Name);
                // IsType is exact, so a binding context of a derived type fails as well.
                Assert.IsType(screen.Key, page.BindingContext);
            }
        }

        // A few view models (and their parameters) are internal to the app.
        private static Type ViewModel(string name)
        {
            // Searches every type in the core assembly by short name; Single throws if no type has
            // that name or if more than one does, for example in two namespaces.
            return typeof(BaseViewModel).Assembly.GetTypes().Single(t => t.Name == name);
        }

        private static BaseViewModelParameter NewParameter(string viewModel, params object[] args)
        {
            // Only a public nested type named Parameter is found, and args go to its constructor;
            // with no args, as for UpdateFirmwareViewModel, a public parameterless constructor is
            // needed.
            return (BaseViewModelParameter)Activator.CreateInstance(ViewModel(viewModel).GetNestedType("Parameter"), args);
        }
    }
}
