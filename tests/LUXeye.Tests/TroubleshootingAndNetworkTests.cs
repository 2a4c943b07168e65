using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliShortcut;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class TroubleshootingAndNetworkTests
    {
        private static MasterDetailViewModel Menu => Mvx.Resolve<MasterDetailViewModel>();

        // Job 37: Menu -> Troubleshooting lists the four LED and light symptoms with their texts.
        [Fact]
        public void TroubleshootingGuideShowsTheFourSymptoms()
        {
            AppHarness.Start();
            Gates.Pass();
            Menu.SelectedMenuItem = Menu.MenuItems.Single(m => m.Title == AppResources.Troubleshooting);
            AppHarness.Idle();

            var guide = Assert.IsType<TroubleshootingViewModel>(AppHarness.Top);
            Assert.Equal(new[] { AppResources.TroubleshootingLedBlinkingGreen, AppResources.TroubleshootingLedBlinkingRed,
                AppResources.TroubleshootingLedOnAutomatically, AppResources.TroubleshootingLightSwitchesTooEarly },
                guide.TroubleshootingOptionList.Select(o => o.Title));
            Assert.Contains(AppResources.TroubleshootingLedBlinkingRedDescription, guide.TroubleshootingOptionList.Select(o => o.Description));
            guide.TroubleshootingOptionSelected = guide.TroubleshootingOptionList[0];
            AppHarness.Idle();
            Assert.Same(guide, AppHarness.Top);
        }

        // Job 38: "No DALI device detected": the light is switched from the wizard but does not dim,
        // the wiring check leaves the error, the restart reboots the device, which comes back without
        // the error; the result is mailed with all steps and End closes the wizard.
        [Fact]
        public void NoDaliWizardChecksWiringRestartsAndMailsTheResult()
        {
            var hall = Connect(ErrorIndex.DaliUartNoDevice);
            var wizard = Assert.IsType<NoDaliTroubleshootingViewModel>(Resolve(ErrorIndex.DaliUartNoDevice));
            var dimming = Assert.IsType<TryDimmingStepViewModel>(Assert.Single(wizard.Steps));
            dimming.ToggleCommand.Execute(null);
            AppHarness.Idle();
            dimming.ToggleCommand.Execute(null);
            Until(() => Lamp(hall).Value[0] == 0);

            dimming.NoICantDimmCommand.Execute(null);
            AppHarness.Idle();
            var wiring = Assert.IsType<CheckWiringStepViewModel>(wizard.Steps.Last());
            wiring.LightsAreOffCommand.Execute(null);
            Assert.Equal(AppResources.CheckPowerline, wiring.CheckWiresMessage);
            wiring.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.StepResultNoDeviceAfterWiringCheck, wiring.DescriptionMessage);

            var restart = Assert.IsType<RestartStepViewModel>(wizard.Steps.Last());
            restart.RestartLuxeyeCommand.Execute(null);
            Until(() => hall.PropertyStorage.TryGetValue(0x0200, out var reboot) && reboot[0] == 1);
            hall.PropertyStorage[0x0701] = new byte[] { 0 };
            _radio.LoseConnection(_device);
            Until(() => wizard.ResultStepViewModel.DescriptionMessage == AppResources.ResultDeviceFoundAfterRestart, 10);
            Assert.Same(wizard.ResultStepViewModel, wizard.Steps.Last());
            Assert.Equal(new[] { StepState.Closed, StepState.Closed, StepState.Closed, StepState.Opened }, StepViews().Select(v => v.State));

            MailAndEnd(wizard, AppResources.TryDimmingStepTitle, AppResources.CheckWiringStepTitle, AppResources.RestartStepTitle, AppResources.ResultDeviceFoundAfterRestart);
        }

        // Job 38's other branches: a skipped restart; the error gone after the wiring check (the
        // device reports it); the light dims and the error is muted on the device.
        [Fact]
        public void NoDaliWizardSkipWiringFixAndMute()
        {
            var hall = Connect(ErrorIndex.DaliUartNoDevice);
            var wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            var wiring = CantDim(wizard);
            wiring.LightsAreOnCommand.Execute(null);
            Assert.Equal(AppResources.CheckDALIline, wiring.CheckWiresMessage);
            wiring.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            ((RestartStepViewModel)wizard.Steps.Last()).SkipCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.RestartStepSkipped + "\n\n" + AppResources.ErrorNotFound, wizard.ResultStepViewModel.DescriptionMessage);
            MailAndEnd(wizard);

            wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            wiring = CantDim(wizard);
            Report(hall, 0);
            wiring.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.ResultDeviceFoundAfterWiringCheck, wizard.ResultStepViewModel.DescriptionMessage);
            MailAndEnd(wizard);

            Report(hall, ErrorIndex.DaliUartNoDevice);
            wizard = (NoDaliTroubleshootingViewModel)Resolve(ErrorIndex.DaliUartNoDevice);
            var dimming = (TryDimmingStepViewModel)wizard.Steps.Single();
            dimming.YesICanDimmCommand.Execute(null);
            Assert.True(dimming.IsAskingToMuteError);
            dimming.YesMuteCommand.Execute(null);
            Until(() => wizard.Steps.Last() == wizard.ResultStepViewModel);
            Assert.EndsWith(AppResources.ErrerMutedResultMessage, wizard.ResultStepViewModel.DescriptionMessage);
            Assert.Equal(1 << 2, hall.PropertyStorage[0x040B][0]);
            Assert.DoesNotContain(Notifications.Notifications, n => n.Type == NotificationType.DeviceError);
            MailAndEnd(wizard);
        }

        // Jobs 39 and 40: noise and lamp failure show their notifications, whose resolve actions do
        // nothing; "DALI short circuit": no dimming -> line check, the short gone (as the device
        // reports) -> solved result -> mail -> end.
        [Fact]
        public void ShortcutWizardChecksTheLineNoiseAndLampFailureOpenNothing()
        {
            var hall = Connect(ErrorIndex.DaliUartShortcut, ErrorIndex.DaliUartNoise, ErrorIndex.DaliUartLampFailure);
            Assert.IsType<HomeViewModel>(Resolve(ErrorIndex.DaliUartNoise));
            Assert.IsType<HomeViewModel>(Resolve(ErrorIndex.DaliUartLampFailure));

            var wizard = (TroubleshootingBaseViewModel)Resolve(ErrorIndex.DaliUartShortcut);
            Assert.Equal("DaliShortcutTroubleshootingViewModel", wizard.GetType().Name);
            ((TryDimmingStepViewModel)wizard.Steps.Single()).NoICantDimmCommand.Execute(null);
            AppHarness.Idle();
            var line = Assert.IsType<CheckDaliLineStepViewModel>(wizard.Steps.Last());
            Assert.Equal(AppResources.CheckDALIline, line.CheckWiresMessage);
            Report(hall, ErrorIndex.DaliUartNoise);
            line.WiresCheckedCommand.Execute(null);
            AppHarness.Idle();
            MailAndEnd(wizard, AppResources.DaliShortcutCheckWiringStepTitle, AppResources.StepResultShortCutSolvedAfterWiringCheck);
        }

        // --- the app, started as on a phone, with "Hall" (LUXeye D) online ---

        private static SimulatedRadio _radio;
        private static IDevice _device;

        private static DeviceMock Connect(params ErrorIndex[] errors)
        {
            _radio = new SimulatedRadio();
            AppHarness.Start(radio: _radio);
            Gates.Pass();
            Menu.SelectedMenuItem = Menu.MenuItems.First(m => m.Title == AppResources.ListOfDevices);
            var list = (AvailableDevicesListViewModel)AppHarness.Top;
            Until(() => list.Devices.Any(d => d.Name.Contains("Hall")), 10);
            var item = list.Devices.First(d => d.Name.Contains("Hall"));
            _device = item.Device;
            var hall = SimulatedRadio.Simulation(item.Device);
            hall.PropertyStorage[0x0701] = new[] { Bits(errors) };
            AppHarness.Dialogs.Enqueue(DeviceMock.AdminPassword);
            item.ToggleConnectionCommand.Execute(null);
            Until(() => AppHarness.Top is HomeViewModel home && home.IsCurrentDeviceOnline, 10);
            return hall;
        }

        private static byte Bits(ErrorIndex[] errors) => (byte)errors.Sum(e => 1 << (int)e);

        /// <summary>The device's error bits change and it notifies them (07/01).</summary>
        private static void Report(DeviceMock device, params ErrorIndex[] errors)
        {
            device.PropertyStorage[0x0701] = new[] { Bits(errors) };
            ((ConfigurationServiceMock)device.GetServiceAsync(UuidRegistry.Gatt.Service.Configuration).Result).PropertyNotification.Notify(0x07, 0x01);
            AppHarness.Idle();
        }

        private static NotificationsTabViewModel Notifications
        {
            get
            {
                var tabs = (TabbedPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).RootPage;
                tabs.CurrentPage = tabs.Children.First(p => p.BindingContext is NotificationsTabViewModel);
                return (NotificationsTabViewModel)tabs.CurrentPage.BindingContext;
            }
        }

        /// <summary>Taps the error's notification on the Notifications tab; the page then shown.</summary>
        private static BaseViewModel Resolve(ErrorIndex error)
        {
            var notifications = Notifications;
            Until(() => notifications.Notifications.Any(n => n.Type == NotificationType.DeviceError && n.ErrorIndex == error));
            notifications.Notifications.First(n => n.Type == NotificationType.DeviceError && n.ErrorIndex == error).OnResolveCommand.Execute(null);
            AppHarness.Idle();
            return AppHarness.Top;
        }

        private static CheckWiringStepViewModel CantDim(TroubleshootingBaseViewModel wizard)
        {
            ((TryDimmingStepViewModel)wizard.Steps.Single()).NoICantDimmCommand.Execute(null);
            AppHarness.Idle();
            return (CheckWiringStepViewModel)wizard.Steps.Last();
        }

        /// <summary>Sends the result (the mail holds the steps' texts) and ends the wizard.</summary>
        private static void MailAndEnd(TroubleshootingBaseViewModel wizard, params string[] texts)
        {
            var mails = ((MvxComposeEmailTaskStandIn)Mvx.Resolve<IMvxComposeEmailTask>()).ComposedEmails;
            wizard.ResultStepViewModel.SendEmailCommand.Execute(null);
            Assert.Equal(wizard.Title, mails.Last().Subject);
            foreach (var text in texts)
                Assert.Contains(text, mails.Last().Body);
            wizard.ResultStepViewModel.EndWizardCommand.Execute(null);
            AppHarness.Idle();
            Assert.IsType<HomeViewModel>(AppHarness.Top);
        }

        private static IEnumerable<BaseStepView> StepViews()
        {
            var page = (ContentPage)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            return ((Layout<View>)(((Grid)page.Content).Children.OfType<ScrollView>().Single()).Content).Children.Cast<BaseStepView>();
        }

        private static LightLevelCharacteristicMock Lamp(DeviceMock device) =>
            ((ServiceMock)device.GetServiceAsync(UuidRegistry.Gatt.Service.DaliLight).Result).Characteristics.OfType<LightLevelCharacteristicMock>().Single();

        private static void Until(Func<bool> done, int seconds = 8)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "Timed out; the app shows:\n" + AppHarness.Screen);
                MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromMilliseconds(20));
            }
        }
    }
}
