using System;
using System.IO;
using System.Reflection;
using System.Linq;
using Android.Bluetooth;
using Android.Content;
using Android.StandIn;
using Android.Support.Design.Widget;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Droid.Services;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Plugin.Settings.Abstractions;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class FirstStartJobsTests : IDisposable
    {
        private static PermissionsImplementation Permissions => (PermissionsImplementation)CrossPermissions.Current;

        public FirstStartJobsTests()
        {
            // The simulated devices answer at once; a real one needs its 200 ms before a read.
            GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 10;
        }

        public void Dispose()
        {
            AndroidHost.DeniedPermissions.Clear();
            AndroidHost.IsBluetoothOn = true;
            Permissions.Statuses.Clear();
            GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 200;
        }

        private static MasterDetailViewModel Menu => (MasterDetailViewModel)AppHarness.Presenter.RootMasterDetailPage.BindingContext;

        // The agreement modal hides the menu until accepted; its links show their texts;
        // accepting stores it, and the next start does not ask again.
        [Fact]
        public void AgreementGateOpensTheMenuAndStaysAccepted()
        {
            var home = AppHarness.Start(AppType.User);
            var agreement = Assert.IsType<AgreementViewModel>(AppHarness.Top);
            Assert.False(Menu.IsMenuVisible);

            Tap(agreement.PrivacyPolicyCommand);
            var privacy = Assert.IsType<PrivacyAgreementViewModel>(AppHarness.Top);
            Assert.Contains("The LUXeye app controls", privacy.PrivacyAgreement);
            Tap(privacy.IReadCommand);
            Tap(agreement.TermsOfUseCommand);
            var terms = Assert.IsType<TermsOfUseViewModel>(AppHarness.Top);
            Assert.Contains("<h2>Terms of use</h2>", terms.TermsOfUse);
            Tap(terms.IReadCommand);
            Assert.Same(agreement, AppHarness.Top);

            Gates.Pass();

            Assert.True(Mvx.Resolve<ISettings>().GetValueOrDefault("AgreementsAccepted", false));
            Assert.IsType<HomeViewModel>(AppHarness.Top);
            Assert.True(Menu.IsMenuVisible);
            AppHarness.Start(AppType.User, home);
            Assert.DoesNotContain("AgreementView", AppHarness.Screen);
        }

        // The Admin app asks for the user after the agreement; an empty name is refused;
        // the saved user shows in the menu header and is edited later from Settings -> User.
        [Fact]
        public void UserProfileIsEnteredAtFirstStartAndEditedFromSettings()
        {
            AppHarness.Start();
            Tap(((AgreementViewModel)AppHarness.Top).IAcceptCommand);
            var user = Assert.IsType<UserDetailsViewModel>(AppHarness.Top);
            Assert.False(Menu.IsMenuVisible);

            user.Name = "";
            user.Company = "Works";
            Assert.Equal("Name is required.", Assert.Single(user.ValidationResults).ErrorMessage);
            Assert.False(user.SaveCommand.CanExecute(null));

            user.Name = "Ada";
            Tap(user.SaveCommand);
            Assert.Equal("Ada", Menu.UserName);
            Assert.True(Menu.IsMenuVisible);

            Select("Settings");
            Tap(((SettingsViewModel)AppHarness.Top).OpenUserInfoViewCommand);
            var edit = Assert.IsType<UserDetailsViewModel>(AppHarness.Top);
            Assert.Equal("Works", edit.Company);
            edit.Name = "Ada Byron";
            Tap(edit.SaveCommand);
            Assert.Equal("Ada Byron", Menu.UserName);
            Assert.IsType<SettingsViewModel>(AppHarness.Top);
        }

        // On a phone where location was denied before, the start shows the rationale; its
        // OK asks again and the answer comes back as a snackbar.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LocationPermissionIsAskedWithItsRationaleAndAnswered(bool grant)
        {
            AndroidHost.DeniedPermissions.UnionWith(new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation });
            AppHarness.Start(radio: new SimulatedRadio());
            var rationale = Snackbar.Current;
            Assert.Equal(AppResources.AndroidPermissionLocationRationale, rationale.Text);

            if (grant)
                AndroidHost.DeniedPermissions.Clear();
            rationale.Action(rationale.View);
            AppHarness.Idle();

            Assert.Equal(grant ? AppResources.AndroidPermissionLocationAvailable : AppResources.AndroidPermissionLocationDenied, Snackbar.Current.Text);
        }

        // Bluetooth that is off is asked for on a phone only, and a refusal shows its
        // snackbar; a granted location is not asked for again; a file handed over without storage
        // permission is dropped with a snackbar.
        [Fact]
        public void BluetoothIsAskedForOnAPhoneOnlyAndStorageDenialIsShown()
        {
            AndroidHost.IsBluetoothOn = false;
            AppHarness.Start();
            Assert.Empty(AndroidHost.Shown);

            AppHarness.Start(radio: new SimulatedRadio());
            Assert.Equal(new[] { "intent: " + new Intent(BluetoothAdapter.ActionRequestEnable), "snackbar: " + AppResources.AndroidBluetoothDisabled }, AndroidHost.Shown);

            AndroidHost.IsBluetoothOn = true;
            Permissions.Statuses[Permission.Storage] = PermissionStatus.Denied;
            var file = AppHarness.NewHome() + ".bin";
            File.WriteAllText(file, "firmware");
            AppHarness.Start(file: file, radio: new SimulatedRadio());
            Assert.Equal(new[] { "snackbar: " + AppResources.StoragePermissionDenied }, AndroidHost.Shown);
            Assert.False(StartupState.HasData);
        }

        // The favourite device (the last one online) is searched for and reconnected at
        // the next start of the app, with its stored password.
        [Fact]
        public void FavouriteDeviceIsReconnectedAtTheNextStart()
        {
            var radio = new SimulatedRadio();
            var home = AppHarness.Start(radio: radio);
            Gates.Pass();
            Connect("Office", DeviceMock.AdminPassword);

            Restart(AppType.Admin, home, radio);

            Assert.Equal(ControllerState.Online, Controller.State);
            Assert.Equal("Office", Controller.DeviceInfo.Name);
            Assert.DoesNotContain(AppHarness.Dialogs.Shown, d => d.Kind == "Prompt");
        }

        // Going to sleep, the Admin app goes offline only after its delay, and a
        // resume within the delay cancels that.
        [Fact]
        public void AdminAppGoesOfflineOnlyAfterItsDelay()
        {
            StartConnected(AppType.Admin, DeviceMock.AdminPassword);
            // The 15 s before going offline, shortened here.
            typeof(SyrovioFormsApp).GetField("_delayBeforeGoingOffline", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Application.Current, TimeSpan.FromSeconds(1));

            AndroidHost.PressHome();
            AndroidHost.OpenFromRecents();
            MainLoop.RunUntilIdle(TimeSpan.FromSeconds(1.3));
            Assert.Equal(ControllerState.Online, Controller.State);

            AndroidHost.PressHome();
            AppHarness.Idle();
            Assert.Equal(ControllerState.Online, Controller.State);
            MainLoop.RunUntilIdle(TimeSpan.FromSeconds(1.3));
            Assert.Equal(ControllerState.Offline, Controller.State);
        }

        // Going to sleep, the User app goes offline at once; the resume then searches
        // for the favourite device and reconnects.
        [Fact]
        public void UserAppGoesOfflineAtOnceAndReconnectsOnResume()
        {
            StartConnected(AppType.User, DeviceMock.UserPassword);

            AndroidHost.PressHome();
            AppHarness.Idle();
            Assert.Equal(ControllerState.Offline, Controller.State);

            AndroidHost.OpenFromRecents();
            MainLoop.RunUntilIdle(TimeSpan.FromSeconds(1));
            Assert.Equal(ControllerState.Online, Controller.State);
        }

        private static void StartConnected(AppType flavour, string password)
        {
            AppHarness.Start(flavour, radio: new SimulatedRadio());
            Gates.Pass();
            Connect("Hall", password);
        }

        // Settings -> Language lists the languages; tapping the chosen one again applies it,
        // which reloads the master-detail page, and the choice is kept for the next start.
        [Fact]
        public void LanguageIsChosenFromSettingsAndKept()
        {
            var home = AppHarness.Start(AppType.User);
            Gates.Pass();
            Select("Settings");
            Tap(((SettingsViewModel)AppHarness.Top).OpenLanguageViewCommand);
            var languages = (LanguageViewModel)AppHarness.Top;
            Assert.Equal(new[] { "ENGLISH" }, languages.Languages.Select(l => l.Name));
            Assert.True(languages.Languages[0].IsSelected);
            var rootBefore = AppHarness.Presenter.RootMasterDetailPage;

            var list = Child<ListView>(TopPage);
            list.NotifyRowTapped(0, null);
            list.NotifyRowTapped(0, null);
            AppHarness.Idle();

            Assert.NotSame(rootBefore, AppHarness.Presenter.RootMasterDetailPage);
            AppHarness.Start(AppType.User, home);
            Assert.Equal("en", Mvx.Resolve<ISettings>().GetValueOrDefault("language", ""));
            Assert.Equal("en", Mvx.Resolve<ILocalizationService>().CurrentLanguage.CultureInfo.Name);
        }

        // Menu -> About shows its page; the licences and the privacy agreement open from it.
        [Fact]
        public void AboutShowsItsPageAndOpensLicencesAndPrivacyAgreement()
        {
            AppHarness.Start();
            Gates.Pass();
            Select("About");
            var about = Assert.IsType<AboutViewModel>(AppHarness.Top);
            var page = (HtmlWebViewSource)Child<WebView>(TopPage).Source;
            Assert.Contains("<h2>LUXeye</h2>", page.Html);

            Tap(about.GoToLicensesCommand);
            Assert.Contains("Third-party licences", Assert.IsType<LicencesViewModel>(AppHarness.Top).ThirdPartyLicences);
            AppHarness.Presenter.RootMasterDetailPage.Detail.Navigation.PopAsync();
            AppHarness.Idle();
            Tap(about.GoToPrivacyAgreementCommand);
            Assert.Contains("The LUXeye configuration app", Assert.IsType<PrivacyAgreementViewModel>(AppHarness.Top).PrivacyAgreement);
        }

        // The Settings entries shown without a device and with a demo device, per flavour.
        [Theory]
        [InlineData(AppType.Admin, "Language|User info", "Language|User info|Notification filters|Password|Device info|Presentation mode")]
        [InlineData(AppType.User, "Language", "Language")]
        public void SettingsShowTheEntriesOfTheControllerState(AppType flavour, string offline, string demo)
        {
            AppHarness.Start(flavour);
            Gates.Pass();
            Select("Settings");
            Assert.Equal(offline, SettingsEntries());

            Select("List of devices");
            Tap(((AvailableDevicesListViewModel)AppHarness.Top).GoInDemoModeCommand);
            Tap(((SelectEsmxTypeViewModel)AppHarness.Top).SelectLeDDeviceCommand);
            Assert.Equal(ControllerState.Demo, Controller.State);
            Select("Settings");
            Assert.Equal(demo, SettingsEntries());
        }

        private static string SettingsEntries()
        {
            var entries = (StackLayout)Child<ScrollView>(TopPage).Content;
            return string.Join("|", entries.Children.Where(e => e.IsVisible).Select(e => ((ListItemView)e).Title));
        }

        private static Page TopPage => AppHarness.Presenter.TryGetTopmostView();

        private static void Tap(System.Windows.Input.ICommand command)
        {
            command.Execute(null);
            AppHarness.Idle();
        }

        private static T Child<T>(Page page) => ((Grid)((ContentPage)page).Content).Children.OfType<T>().Single();

        private static ILuxEyeController Controller => Mvx.Resolve<ILuxEyeControllerManager>().ActiveController;

        private static void Connect(string name, string password)
        {
            Select("List of devices");
            var device = ((AvailableDevicesListViewModel)AppHarness.Top).Devices.Single(d => d.Name == name);
            AppHarness.Dialogs.Enqueue(password);
            Tap(device.ToggleConnectionCommand);
            Assert.Equal(ControllerState.Online, Controller.State);
        }

        // A new process on the same phone: the old one no longer listens to the radio, and the
        // once-per-process reconnect flag starts unset.
        private static void Restart(AppType flavour, string home, SimulatedRadio radio)
        {
            foreach (var e in typeof(SimulatedRadio).GetEvents())
                typeof(SimulatedRadio).GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(radio, null);
            typeof(MasterDetailViewModel).GetField("_isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            AppHarness.Start(flavour, home, radio: radio);
        }

        private static void Select(string title)
        {
            Child<ListView>(AppHarness.Presenter.RootMasterDetailPage.Master).SelectedItem = Menu.MenuItems.Single(i => i.Title == title);
            AppHarness.Idle();
        }
    }

    /// <summary>The first-start gates passed as a user does: accept the agreement; the Admin app then asks for a user.</summary>
    internal static class Gates
    {
        internal static void Pass(string name = "Ada Lovelace", string company = "Works")
        {
            ((AgreementViewModel)AppHarness.Top).IAcceptCommand.Execute(null);
            AppHarness.Idle();
            if (AppHarness.Top is UserDetailsViewModel user)
            {
                user.Name = name;
                user.Company = company;
                user.SaveCommand.Execute(null);
                AppHarness.Idle();
            }
        }
    }
}
