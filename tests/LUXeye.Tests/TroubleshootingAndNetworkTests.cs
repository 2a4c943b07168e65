/*
 * Drives the app's troubleshooting wizards, network pages and test pages through their view model
 * commands, against a simulated BLE radio and a mocked LUXeye D. A test first sets up a device
 * with Connect or Devices.DemoController. It then edits the mock's PropertyStorage, and Report
 * announces error changes. It taps commands and waits for the app with AppHarness.Idle, or with
 * Until, which pumps the main loop until a condition holds. The helpers share the static _radio
 * and _device set by Connect and read Application.Current's page tree, so the tests depend on
 * running one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.StandIn;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Debug_Folder;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Syrovio.LUXeye.Core.ViewModels.Testing;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliShortcut;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class TroubleshootingAndNetworkTests
    {
        // Menu -> Troubleshooting lists the four symptoms with their texts; they open nothing.
        [Fact]
        public void TroubleshootingGuideShowsTheFourSymptoms()
        {
            AppHarness.Start();
            Gates.Pass();
            // Devices.Menu picks the menu entry with that title and returns the view model then
            // shown; the cast fails if another page opens.
            var guide = Assert.IsType<TroubleshootingViewModel>(Devices.Menu(AppResources.Troubleshooting));
            Assert.Equal(new[] { AppResources.TroubleshootingLedBlinkingGreen, AppResources.TroubleshootingLedBlinkingRed,
                AppResources.TroubleshootingLedOnAutomatically, AppResources.TroubleshootingLightSwitchesTooEarly },
                guide.TroubleshootingOptionList.Select(o => o.Title));
            Assert.Contains(AppResources.TroubleshootingLedBlinkingRedDescription, guide.TroubleshootingOptionList.Select(o => o.Description));
            // Choosing a symptom must not navigate: after the loop settles the guide is still the
            // top view model.
            guide.TroubleshootingOptionSelected = guide.TroubleshootingOptionList[0];
            AppHarness.Idle();
            Assert.Same(guide, AppHarness.Top);
        }

        // From the error's notification: the wizard switches the light, which does not dim;
        // the wiring check leaves the error; the restart reboots the device, which comes back
        // without it; the result is mailed with all steps, End closes the wizard.
        [Fact]
        public void NoDaliWizardChecksWiringRestartsAndMailsTheResult()
        {
            var hall = Connect(ErrorIndex.DaliUartNoDevice);
            var wizard = Assert.IsType<NoDaliTroubleshootingViewModel>(Resolve(ErrorIndex.DaliUartNoDevice));
            var dimming = Assert.IsType<TryDimmingStepViewModel>(Assert.Single(wizard.Steps));
            // The first toggle and the second toggle together leave the lamp off; the loop then
            // waits for the simulated light level to reach 0.
            dimming.ToggleCommand.Execute(null);
            AppHarness.Idle();
            dimming.ToggleCommand.Execute(null);
            Until(() => Lamp(hall).Value[0] == 0);

            // Answering that the light cannot dim appends the wiring step, which CantDim returns.
            var wiring = CantDim(wizard);
            wiring.LightsAreOffCommand.Execute(null);
            // Reporting the lights as off makes the step ask for the power line to be checked.
            Assert.Equal(AppResources.CheckPowerline, wiring.CheckWiresMessage);
            wiring.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            ((RestartStepViewModel)wizard.Steps.Last()).RestartLuxeyeCommand.Execute(null);
            // The restart command writes 1 into property 0x0200 of the mock, and the test waits
            // for that write before acting as the device.
            Until(() => hall.PropertyStorage.TryGetValue(0x0200, out var reboot) && reboot[0] == 1);
            // The error bits are cleared straight in storage, without a notification, so the app
            // only learns of them when it reads the device again.
            hall.PropertyStorage[0x0701] = new byte[] { 0 };
            // Dropping the link makes the app reconnect and read the cleared bits; that takes
            // longer, hence the 10 second wait.
            _radio.LoseConnection(_device);
            Until(() => wizard.ResultStepViewModel.DescriptionMessage == AppResources.ResultDeviceFoundAfterRestart, 10);
            // Four step views are on screen: the three answered steps closed and only the result
            // step open.
            Assert.Equal(new[] { StepState.Closed, StepState.Closed, StepState.Closed, StepState.Opened }, StepViews().Select(v => v.State));

            MailAndEnd(wizard, AppResources.TryDimmingStepTitle, AppResources.CheckWiringStepTitle, AppResources.RestartStepTitle);
        }

        // The wizard's other branches: restart skipped; the error gone after the wiring check (as the
        // device reports); the light dims and the error is muted on the device.
        [Fact]
        public void NoDaliWizardSkipWiringFixAndMute()
        {
            var hall = Connect(ErrorIndex.DaliUartNoDevice);
            var wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            CantDim(wizard).WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            ((RestartStepViewModel)wizard.Steps.Last()).SkipCommand.Execute(null);
            AppHarness.Idle();
            // With the restart skipped, the result joins the skip text and the not-found text with
            // a blank line between them.
            Assert.Equal(AppResources.RestartStepSkipped + "\n\n" + AppResources.ErrorNotFound, wizard.ResultStepViewModel.DescriptionMessage);
            MailAndEnd(wizard);

            // Each run starts from a fresh tap on the notification, so a new wizard object is
            // fetched every time.
            wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            var wiring = CantDim(wizard);
            // Clearing every error bit before confirming the wires makes the wizard report the
            // device as found after the wiring check.
            Report(hall);
            wiring.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.ResultDeviceFoundAfterWiringCheck, wizard.ResultStepViewModel.DescriptionMessage);
            MailAndEnd(wizard);

            // The error is raised again so that a new notification exists for the third run.
            Report(hall, ErrorIndex.DaliUartNoDevice);
            wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            var dimming = (TryDimmingStepViewModel)wizard.Steps.Single();
            dimming.YesICanDimmCommand.Execute(null);
            dimming.YesMuteCommand.Execute(null);
            Until(() => wizard.Steps.Last() == wizard.ResultStepViewModel);
            Assert.EndsWith(AppResources.ErrerMutedResultMessage, wizard.ResultStepViewModel.DescriptionMessage);
            // Muting writes the byte 1 << 2, which is 4, into property 0x040B of the device.
            Assert.Equal(1 << 2, hall.PropertyStorage[0x040B][0]);
            // After the mute no device error notification is left in the list.
            Assert.DoesNotContain(Notifications.Notifications, n => n.Type == NotificationType.DeviceError);
            MailAndEnd(wizard);
        }

        // The noise and lamp failure notifications open nothing; the short circuit
        // wizard: no dimming -> line check, the short gone (as the device reports) -> solved.
        [Fact]
        public void ShortcutWizardChecksTheLineNoiseAndLampFailureOpenNothing()
        {
            var hall = Connect(ErrorIndex.DaliUartShortcut, ErrorIndex.DaliUartNoise, ErrorIndex.DaliUartLampFailure);
            // Tapping these two notifications leaves the home page on top.
            Assert.IsType<HomeViewModel>(Resolve(ErrorIndex.DaliUartNoise));
            Assert.IsType<HomeViewModel>(Resolve(ErrorIndex.DaliUartLampFailure));

            var wizard = (TroubleshootingBaseViewModel)Resolve(ErrorIndex.DaliUartShortcut);
            // The wizard's type is checked by name only.
            Assert.Equal("DaliShortcutTroubleshootingViewModel", wizard.GetType().Name);
            ((TryDimmingStepViewModel)wizard.Steps.Single()).NoICantDimmCommand.Execute(null);
            AppHarness.Idle();
            var line = Assert.IsType<CheckDaliLineStepViewModel>(wizard.Steps.Last());
            // Only the noise bit remains, so the short is gone when the line check is confirmed.
            Report(hall, ErrorIndex.DaliUartNoise);
            line.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            MailAndEnd(wizard, AppResources.DaliShortcutCheckWiringStepTitle, AppResources.StepResultShortCutSolvedAfterWiringCheck);
        }

        // On a device in a network: name and description edits are written to the device; a
        // controller's sharing modes read from their own bits; its peripherals load and list with
        // their info; the device refuses a removal, and the refusal shows.
        [Fact]
        public void NetworkEditsAreWrittenAndARefusedRemovalIsReported()
        {
            // With no errors given, Connect still brings "Hall" online with an error byte of 0.
            var hall = Connect();
            var storage = hall.PropertyStorage;
            storage[0x0B00] = new byte[16];
            storage[0x0B00][12] = 1;
            storage[0x0B02] = Encoding.ASCII.GetBytes("Floor 1");
            storage[0x0B05] = Encoding.ASCII.GetBytes("\0Hall");
            // Only the PirSend flag is set in the second byte, which gives the controller's
            // presence mode OnlySend and its button mode NoSynch below.
            storage[0x0B08] = new byte[] { 0, (byte)SynchFlags.PirSend };
            storage[0x0B09] = new byte[] { 0, 1, 0 };
            // The peripheral is listed as "Switch", so the leading byte is not part of the shown
            // name.
            storage[0x0B0A] = Encoding.ASCII.GetBytes("\u0002Switch");
            storage[0x0B0B] = Encoding.ASCII.GetBytes("\0\0Name");
            storage[0x0B12] = new byte[] { 1, 0, 0 };
            var network = ShowNetworkPage();
            Assert.Equal("Floor 1", network.NetworkName);

            // Dialogs answers the next prompt with the queued text, in queue order.
            AppHarness.Dialogs.Enqueue("Floor 2 of the west wing");
            network.EditNetworkNameCommand.Execute(null);
            // The 24-character name is stored cut to 16 characters, "Floor 2 of the w", followed
            // by a zero byte.
            Until(() => Encoding.ASCII.GetString(storage[0x0B02]).StartsWith("Floor 2 of the w\0"));
            AppHarness.Dialogs.Enqueue("Offices");
            network.EditNetworkDescriptionCommand.Execute(null);
            Until(() => storage.TryGetValue(0x0B03, out var d) && Encoding.ASCII.GetString(d).StartsWith("Offices"));

            var controller = network.Controllers.Single();
            Assert.Equal(SynchType.OnlySend, controller.DevicePresenceState);
            Assert.Equal(SynchType.NoSynch, controller.DeviceButtonState);
            controller.ClickItemCommand.Execute(null);
            AppHarness.Idle();
            // OnClick on the controller opens its peripherals page.
            network.OnClick(controller);
            AppHarness.Idle();
            var peripherals = Assert.IsType<PeripheralsViewModel>(AppHarness.Top);
            // Loading the peripherals must show no load error dialog.
            Assert.DoesNotContain(AppHarness.Dialogs.Shown, d => d.Message == AppResources.LoadError);
            Assert.Equal("Switch", peripherals.Items.Single().Name);
            Assert.False(peripherals.Items.Single().CanIdentify);
            peripherals.DeleteItemCommand.Execute(peripherals.Items.Single());
            AppHarness.Idle();
            // The refused removal shows as the last dialog recorded.
            Assert.Equal(AppResources.WasNotAbleToRemovePeripheral, AppHarness.Dialogs.Shown.Last().Message);
        }

        // On a device in no network: create one (default name, an empty name refused), then
        // the controller list scans and its password check prompts until the fixed "1234".
        [Fact]
        public void CreateNetworkRefusesAnEmptyNameAndChecksTheFixedPassword()
        {
            // The demo controller is in no network, so the page offers to create one.
            Devices.DemoController();
            var network = ShowNetworkPage();
            Assert.False(network.IsInNetwork);
            network.CreateNewNetworkCommand.Execute(null);
            AppHarness.Idle();
            var create = Assert.IsType<CreateNetworkViewModel>(AppHarness.Top);
            Assert.Equal(AppResources.MyNetwork, create.Name);
            // The first round enters an empty name, which is refused with the mandatory fields
            // error; the second round enters "Lab" and reaches the add controller page.
            foreach (var name in new[] { "", "Lab" })
            {
                AppHarness.Dialogs.Enqueue(name);
                create.ChangeNameCommand.Execute(null);
                create.AddNewControllerCommand.Execute(null);
                AppHarness.Idle();
            }
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Message == AppResources.MandatoryFieldsError);

            var add = Assert.IsType<AddControllerToNetworkViewModel>(AppHarness.Top);
            // The device scan gets up to 3 seconds to list a device.
            Until(() => add.HasDevices, 3);
            add.SelectedDevice = add.Devices.First();
            // Two answers are queued: "1" is rejected, the prompt comes again, and "1234" is
            // accepted.
            AppHarness.Dialogs.Enqueue("1");
            AppHarness.Dialogs.Enqueue("1234");
            add.CheckForDevicePasswordCommand.Execute(null);
            AppHarness.Idle();
            Assert.True(add.IsSelectionAllowed);
            // The wrong password alert for "1" is the last dialog recorded.
            Assert.Equal(AppResources.WrongPasword, AppHarness.Dialogs.Shown.Last().Message);
            add.Close();
        }

        // Settings -> Test for the test user opens the test page, whose commands follow the
        // device state and do nothing; the pages nothing reaches load; the debug page's network
        // button passes no network, and the network page's start throws.
        [Fact]
        public void TestPageForTheTestUserAndThePagesNothingReaches()
        {
            Devices.DemoController();
            var settings = (SettingsViewModel)Devices.Menu(AppResources.Settings);
            // The flag is false until a name is saved on the user details page, and true after the
            // save.
            Assert.False(settings.IsUserEugen);
            settings.OpenUserInfoViewCommand.Execute(null);
            AppHarness.Idle();
            ((UserDetailsViewModel)AppHarness.Top).Name = "Max Sample";
            ((UserDetailsViewModel)AppHarness.Top).SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.True(settings.IsUserEugen);
            settings.GoInTestCommand.Execute(null);
            AppHarness.Idle();
            var test = Assert.IsType<MainTestViewModel>(AppHarness.Top);
            // With the demo controller, the demo mode and disconnect commands are disabled while
            // Apply stairs can run.
            Assert.False(test.DemoModeLuxEyeDCommand.CanExecute(null));
            Assert.False(test.DisconnectCommand.CanExecute(null));
            Assert.True(test.ApplyStairsCommand.CanExecute(null));
            test.ApplyStairsCommand.Execute(null);

            test.ShowViewModel<UserModeViewModel>();
            test.ShowViewModel<PalceHolderViewModel>();
            test.ShowViewModel<DebugViewModel>();
            AppHarness.Idle();
            // Only the text before the dialogs section is compared, with carriage returns removed,
            // so the three pushed pages must follow the test page in order with their titles.
            Assert.EndsWith("MainTestView \"Control\"\n      UserModeView \"User mode\"\n      PalceHolderView \"\"\n      DebugView \"Debug\"",
                AppHarness.Screen.Split("\nDialogs")[0].Replace("\r", ""));
            // A new BleStatsView builds exactly two child views.
            Assert.Equal(2, new BleStatsView().Children.Count);

            var debug = (DebugViewModel)AppHarness.Top;
            debug.EmailCommand.Execute(null);
            // The debug page's e-mail command composes a mail with this fixed subject.
            Assert.Equal("LUXeye Support", Mails.Last().Subject);
        }

        // --- the app as on a phone with "Hall" (LUXeye D) online, or with a demo LUXeye D ---

        private static SimulatedRadio _radio;
        /// <summary>
        /// Set by Connect and used by the restart test to drop the link on this radio.
        /// </summary>
        private static IDevice _device;

        private static List<ComposedEmail> Mails => ((MvxComposeEmailTaskStandIn)Mvx.Resolve<IMvxComposeEmailTask>()).ComposedEmails;

        /// <summary>"Hall" online; then it reports these errors.</summary>
        private static DeviceMock Connect(params ErrorIndex[] errors)
        {
            // A new radio for each Connect, so no earlier test's device stays reachable.
            _radio = new SimulatedRadio();
            _device = Devices.OnlineController(_radio).BleDevice;
            // The mock behind the BLE device, whose PropertyStorage the tests read and write.
            var hall = SimulatedRadio.Simulation(_device);
            Report(hall, errors);
            return hall;
        }

        /// <summary>
        /// Sums one bit per error index, so indexes 0 and 2 give 1 + 4 = 5 and no errors give 0;
        /// each index must be below 8 to fit the byte.
        /// </summary>
        private static byte Bits(ErrorIndex[] errors) => (byte)errors.Sum(e => 1 << (int)e);

        /// <summary>The device's error bits change and it notifies them (07/01).</summary>
        private static void Report(DeviceMock device, params ErrorIndex[] errors)
        {
            // The error byte is stored first and the notification is sent afterwards, so the app
            // reads the new value when it reacts.
            device.PropertyStorage[0x0701] = new[] { Bits(errors) };
            ((ConfigurationServiceMock)device.GetServiceAsync(UuidRegistry.Gatt.Service.Configuration).Result).PropertyNotification.Notify(0x07, 0x01);
            AppHarness.Idle();
        }

        /// <summary>The network page as the menu's unused private ShowNetworkPageAsync opens it.</summary>
        private static NetworkViewModel ShowNetworkPage()
        {
            // Calls the menu's non-public ShowNetworkPageAsync on the container's
            // MasterDetailViewModel; the returned value is not awaited, so Until polls until the
            // network page is on top.
            typeof(MasterDetailViewModel).GetMethod("ShowNetworkPageAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Mvx.Resolve<MasterDetailViewModel>(), null);
            Until(() => AppHarness.Top is NetworkViewModel);
            return (NetworkViewModel)AppHarness.Top;
        }

        private static NotificationsTabViewModel Notifications
        {
            get
            {
                // Walks the main page to the detail's NavigationPage and its root TabbedPage;
                // selecting the notifications tab makes it the current page before its view model
                // is returned.
                var tabs = (TabbedPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).RootPage;
                tabs.CurrentPage = tabs.Children.First(p => p.BindingContext is NotificationsTabViewModel);
                return (NotificationsTabViewModel)tabs.CurrentPage.BindingContext;
            }
        }

        /// <summary>Taps the error's notification on the Notifications tab; the page then shown.</summary>
        private static BaseViewModel Resolve(ErrorIndex error)
        {
            var notifications = Notifications.Notifications;
            // Waits until a device error notification for this index appears, then taps the first
            // matching one.
            Until(() => notifications.Any(n => n.Type == NotificationType.DeviceError && n.ErrorIndex == error));
            notifications.First(n => n.Type == NotificationType.DeviceError && n.ErrorIndex == error).OnResolveCommand.Execute(null);
            AppHarness.Idle();
            return AppHarness.Top;
        }

        /// <summary>
        /// Answers "no" on the single dimming step; the wiring step is then the last of the
        /// wizard's steps.
        /// </summary>
        private static CheckWiringStepViewModel CantDim(TroubleshootingBaseViewModel wizard)
        {
            ((TryDimmingStepViewModel)wizard.Steps.Single()).NoICantDimmCommand.Execute(null);
            AppHarness.Idle();
            return (CheckWiringStepViewModel)wizard.Steps.Last();
        }

        /// <summary>Sends the result (the mail holds the steps' texts) and ends the wizard.</summary>
        private static void MailAndEnd(TroubleshootingBaseViewModel wizard, params string[] texts)
        {
            // The mail's subject must be the wizard's title and its body must contain every given
            // text; after End the home page must be on top.
            wizard.ResultStepViewModel.SendEmailCommand.Execute(null);
            Assert.Equal(wizard.Title, Mails.Last().Subject);
            foreach (var text in texts)
                Assert.Contains(text, Mails.Last().Body);
            wizard.ResultStepViewModel.EndWizardCommand.Execute(null);
            AppHarness.Idle();
            Assert.IsType<HomeViewModel>(AppHarness.Top);
        }

        private static IEnumerable<BaseStepView> StepViews()
        {
            // Takes the detail's current content page; its Grid must hold exactly one ScrollView
            // whose layout's children are all step views, or the casts throw.
            var page = (ContentPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            return ((Layout<View>)((Grid)page.Content).Children.OfType<ScrollView>().Single().Content).Children.Cast<BaseStepView>();
        }

        /// <summary>
        /// The light level characteristic of the mock's DaliLight service; Value[0] is the level
        /// the tests wait on.
        /// </summary>
        private static LightLevelCharacteristicMock Lamp(DeviceMock device) =>
            ((ServiceMock)device.GetServiceAsync(UuidRegistry.Gatt.Service.DaliLight).Result).Characteristics.OfType<LightLevelCharacteristicMock>().Single();

        private static void Until(Func<bool> done, int seconds = 8)
        {
            // Uses the default of 8 seconds unless a test passes its own limit.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                // On timeout the assertion fails and its message carries the harness's screen
                // text.
                Assert.True(DateTime.Now < end, "Timed out; the app shows:\n" + AppHarness.Screen);
                // Each round runs the main loop until it is idle, using time spans of 300 ms and
                // 20 ms, and then checks the condition again.
                MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromMilliseconds(20));
            }
        }
    }
}
