using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Xamarin.Forms;
using Xunit;
using States = Syrovio.LUXeye.Core.Demo.Devices.DeviceMock.DeviceInfoStates;

namespace LUXeye.Tests
{
    // The device section of Settings (device info, passwords, errors filter,
    // presentation mode) on a connected device.
    public class DeviceSettingsJobsTests : IDisposable
    {
        private DeviceMock _device;

        // The simulated devices answer at once; a real one needs its 200 ms before a read.
        public DeviceSettingsJobsTests() => GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 10;

        public void Dispose() => GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 200;

        // The device info is read from the device; the edited name and description, kept to
        // the characters and lengths the app allows, go to the device and to the known-device row.
        [Fact]
        public void DeviceInfoEditIsWrittenToTheDeviceAndTheKnownDevice()
        {
            _device = SimulatedRadio.Simulation(Devices.OnlineController(new SimulatedRadio()).BleDevice);
            var info = Open<DeviceInfoViewModel>(s => s.OpenDeviceInfoViewCommand);
            Assert.Equal(("Hall", "Demo device", "4000000000028", "2.1.5", "1.0.0", DeviceMock.AdminPassword, DeviceMock.UserPassword),
                (info.Name, info.Description, info.DeviceInfo.Gtin, info.FwVersion, info.DeviceInfo.HwVersion, info.AdminPassword, info.UserPassword));
            Assert.Equal(Text(DeviceInfoPropertyIds.SerialNumber), info.DeviceInfo.SerialNumber);

            info.Name = "Stair\u00e4 well north side";
            info.Description = "Lamp \u00fcnder the stairs";
            info.SaveCommand.Execute(null);
            AppHarness.Idle();

            Assert.Equal(("Stair well north", "Lamp nder the stairs"), (Text(DeviceInfoPropertyIds.Name), Text(DeviceInfoPropertyIds.Description)));
            var row = Wait(Mvx.Resolve<IKnownDeviceDataStore>().LoadDeviceBySerialNumberAsync(info.DeviceInfo.SerialNumber));
            Assert.Equal(("Stair well north", "Lamp nder the stairs"), (row.Name, row.Description));
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Kind == "Success" && d.Message == AppResources.IsSavedToDevice);
        }

        // Saving with nothing changed, or with the name emptied, shows the mandatory-fields message
        // and writes nothing.
        [Fact]
        public void DeviceInfoRefusesAnUnchangedOrEmptyName()
        {
            ConnectDemo(EsmxType.Dali);
            var info = Open<DeviceInfoViewModel>(s => s.OpenDeviceInfoViewCommand);

            info.SaveCommand.Execute(null);
            info.Name = "";
            info.SaveCommand.Execute(null);
            AppHarness.Idle();

            Assert.Equal(2, AppHarness.Dialogs.Shown.Count(d => d.Kind == "Alert" && d.Message == AppResources.MandatoryFieldsError));
            Assert.Same(info, AppHarness.Top);
            Assert.Equal(AppResources.ESMDNameShort, Text(DeviceInfoPropertyIds.Name));
        }

        // After a connect to a device without admin password the Admin app opens the
        // password page (Skip); the prompt asks again for a character it doesn't allow and for a
        // password too long; the new password goes to the device and to the local copy.
        [Fact]
        public void ConnectWithoutAdminPasswordOpensThePasswordPageToSetOne()
        {
            ConnectOnline("Office", States.IsNotFactoryNewNoAdminPwdNoUserPwd);
            var page = Assert.IsType<DevicePasswordViewModel>(AppHarness.Top);
            Assert.True(page.IsInfoForSetAdminPwdVisible);
            Assert.Equal(AppResources.Skip, page.ContinueButtonText);

            foreach (var entry in new[] { "Pass\u00e9", "abcdefghijklmnopq", "Secret1" })
                AppHarness.Dialogs.Enqueue(entry);
            page.ChangeAdminPasswordCommand.Execute(null);
            AppHarness.Idle();

            var prompts = AppHarness.Dialogs.Shown.Where(d => d.Kind == "Prompt" && d.Title == AppResources.DeviceAdminPassword).ToList();
            Assert.Equal(new[] { null, AppResources.PasswordNotAllowedCharacter, AppResources.PasswordTooLong },
                prompts.Select(d => string.IsNullOrEmpty(d.Message) ? null : d.Message));
            Assert.Equal("Secret1", Text(DeviceInfoPropertyIds.AdminPassword));
            var id = Mvx.Resolve<ILuxEyeControllerManager>().ActiveController.Id;
            Assert.Equal("Secret1", Wait(Mvx.Resolve<IPasswordDataStore>().GetAdminPasswordAsync(id)));
            Assert.Equal(AppResources.Continue, page.ContinueButtonText);

            page.ExitCommand.Execute(null);
            AppHarness.Idle();
            Assert.IsType<HomeViewModel>(AppHarness.Top);
        }

        // Generate and reset ask first (no keeps the password); a password of 11 characters, which
        // the prompt accepts, is written; the lock switch sets the device's user-password lock.
        [Fact]
        public void PasswordChangesAskFirstAndTheLockIsWritten()
        {
            ConnectDemo(EsmxType.Switch);
            var page = Open<DevicePasswordViewModel>(s => s.OpenDevicePasswordViewCommand);

            AppHarness.Dialogs.Enqueue(false);
            page.GenerateNewUserPasswordCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("", Text(DeviceInfoPropertyIds.UserPassword));
            AppHarness.Dialogs.Enqueue(true);
            page.GenerateNewUserPasswordCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(8, Text(DeviceInfoPropertyIds.UserPassword).Length);
            Assert.Equal(page.UserPassword, page.UserPasswordPreview);

            AppHarness.Dialogs.Enqueue(true);
            page.ResetUserPasswordCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("", Text(DeviceInfoPropertyIds.UserPassword));

            AppHarness.Dialogs.Enqueue("Secret12345");
            page.ChangeAdminPasswordCommand.Execute(null);
            AppHarness.Idle();
            page.IsUserPasswordLocked = true;
            AppHarness.Idle();
            Assert.Equal("Secret12345", Text(DeviceInfoPropertyIds.AdminPassword));
            Assert.Equal(1, Stored(TopicIds.DeviceInfo, DeviceInfoPropertyIds.UserPasswordLockedState)[0]);
            Assert.Equal(3, AppHarness.Dialogs.Shown.Count(d => d.Kind == "Confirm"));
        }

        // The four DALI errors are listed; muting one sets its bit in the mute flags and
        // its notification goes; unmuting brings it back.
        [Fact]
        public void MutingADaliErrorHidesItsNotificationUntilUnmuted()
        {
            ConnectOnline("Hall", States.IsNotFactoryNewAdminPwdUserPwd,
                d => d.PropertyStorage[Key(TopicIds.LiveData, LiveDataPropertyIds.DeviceErrors)] = new byte[] { 1 << (int)ErrorIndex.DaliUartShortcut });
            Assert.Contains(ErrorIndex.DaliUartShortcut, NotificationErrors());
            var filter = Open<ErrorsFilterListViewModel>(s => s.OpenErrorFiltersListCommand);
            Assert.Equal(4, filter.ErrorsFilterList.Count(f => f.IsEnabled));
            var shortcut = filter.ErrorsFilterList.Single(f => f.Error == ErrorIndex.DaliUartShortcut);

            shortcut.IsEnabled = false;
            AppHarness.Idle();
            Assert.Equal(1 << (int)ErrorIndex.DaliUartShortcut, Stored(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.ErrorFilter)[0]);
            Assert.DoesNotContain(ErrorIndex.DaliUartShortcut, NotificationErrors());

            shortcut.IsEnabled = true;
            AppHarness.Idle();
            Assert.Equal(0, Stored(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.ErrorFilter)[0]);
            Assert.Contains(ErrorIndex.DaliUartShortcut, NotificationErrors());
        }

        // A switch device has no errors to filter.
        [Fact]
        public void ErrorsFilterIsEmptyForASwitchDevice()
        {
            ConnectDemo(EsmxType.Switch);
            Assert.Empty(Open<ErrorsFilterListViewModel>(s => s.OpenErrorFiltersListCommand).ErrorsFilterList);
        }

        // The switch asks first; no leaves it off; yes applies the fixed profile, sets the
        // flag and shows the notification; stopping takes the flag and the notification away.
        [Fact]
        public void PresentationModeAsksThenAppliesAndStops()
        {
            ConnectDemo(EsmxType.Switch);
            var settings = Open<SettingsViewModel>(null);
            byte Flag() => Stored(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PresentationMode)[0];
            ushort Regulation() => BitConverter.ToUInt16(Stored(TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue), 0);
            bool Shown() => Notifications().Notifications.Any(n => n.Type == NotificationType.PresentationMode);

            AppHarness.Dialogs.Enqueue(false);
            settings.IsPresentationModeActive = true;
            AppHarness.Idle();
            Assert.False(settings.IsPresentationModeActive);
            Assert.Equal(0, Flag());

            AppHarness.Dialogs.Enqueue(true);
            settings.IsPresentationModeActive = true;
            AppHarness.Idle();
            Assert.True(settings.IsPresentationModeActive);
            Assert.Equal((1, 30, 1, true), (Flag(), Regulation(), Stored(TopicIds.DeviceInfo, DeviceInfoPropertyIds.FactoryNewState)[0], Shown()));

            AppHarness.Dialogs.Enqueue(true);
            settings.IsPresentationModeActive = false;
            AppHarness.Idle();
            Assert.False(settings.IsPresentationModeActive);
            Assert.Equal(0, Flag());
            Assert.NotEqual(30, Regulation());
            Assert.False(Shown());
        }

        private void ConnectDemo(EsmxType type) =>
            _device = (DeviceMock)Devices.DemoController(dali: type == EsmxType.Dali).BleDevice;

        // Connects through the device list as the Connect button does, answering the admin
        // password prompt when the device has one.
        private void ConnectOnline(string name, States state, Action<DeviceMock> prepare = null)
        {
            var item = Devices.DeviceList(radio: new SimulatedRadio(state)).Devices.Single(d => d.Name == name);
            _device = SimulatedRadio.Simulation(item.Device);
            prepare?.Invoke(_device);
            if (state == States.IsNotFactoryNewAdminPwdUserPwd)
                AppHarness.Dialogs.Enqueue(DeviceMock.AdminPassword);
            item.ToggleConnectionCommand.Execute(null);
            Assert.True(Devices.Until(() => Mvx.Resolve<ILuxEyeControllerManager>().ActiveController?.State == ControllerState.Online));
            AppHarness.Idle();
        }

        private static T Open<T>(Func<SettingsViewModel, System.Windows.Input.ICommand> entry) where T : BaseViewModel
        {
            var settings = (SettingsViewModel)Devices.Menu(AppResources.Settings);
            if (entry != null)
            {
                entry(settings).Execute(null);
                AppHarness.Idle();
            }
            return Assert.IsType<T>(AppHarness.Top);
        }

        private static NotificationsTabViewModel Notifications()
        {
            var detail = (NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail;
            return (NotificationsTabViewModel)((TabbedPage)detail.RootPage).Children[1].BindingContext;
        }

        private static ErrorIndex[] NotificationErrors() =>
            Notifications().Notifications.Where(n => n.Type == NotificationType.DeviceError).Select(n => n.ErrorIndex).ToArray();

        private static int Key(TopicIds topic, Enum property) => ((int)topic << 8) | Convert.ToByte(property);

        private byte[] Stored(TopicIds topic, Enum property) => _device.PropertyStorage[Key(topic, property)];

        private string Text(DeviceInfoPropertyIds property) =>
            Encoding.UTF8.GetString(Stored(TopicIds.DeviceInfo, property).TakeWhile(b => b != 0).ToArray());

        // Runs the main thread until a data-store task (whose awaits come back to it) completes.
        private static T Wait<T>(Task<T> task)
        {
            while (!task.IsCompleted)
                AppHarness.Idle();
            return task.Result;
        }
    }
}
