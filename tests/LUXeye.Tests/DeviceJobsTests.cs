/*
 * Drives the app from its start through the device jobs and checks what the user would see:
 * scanning, blinking, connecting, password prompts, demo mode, light control and notifications.
 * Each test goes through the Devices helpers, which start the app through AppHarness, pass the
 * first-start gates, tap menu entries and pump the main loop with Until until a condition holds.
 * Device reads and writes run through Read on a pool thread while the main loop is pumped, because
 * that loop runs the device command queue. Answers to prompts and confirms are queued on
 * AppHarness.Dialogs before the command that shows them runs. The nested Radio lets a test decide
 * exactly when devices are found and when a scan ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using MvvmCross.Platform;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    // From the app's start: scan, identify, connect, demo mode, light, notifications.
    public class DeviceJobsTests
    {
        // Menu -> List of devices scans; the demo devices appear by signal with their badges.
        [Fact]
        public void DeviceListScansAndShowsTheDemoDevicesBySignal()
        {
            // No radio is passed, so the list holds the two devices the app's own scan finds, in
            // the order the list keeps by signal.
            var list = Devices.DeviceList();

            Assert.True(list.IsScanning);
            Assert.Equal(new[] { "Office", "Hall" }, list.Devices.Select(d => d.Name));
            Assert.Equal(new[] { EsmxType.Switch, EsmxType.Dali }, list.Devices.Select(d => d.Type));
            Assert.All(list.Devices, d => Assert.True(d.IsProgrammed && !d.IsInNetwork));

            // Closing the list page has to stop the scan; Idle lets the close run on the main loop
            // before IsScanning is checked.
            list.Close();
            AppHarness.Idle();
            Assert.False(list.IsScanning);
        }

        // Names not of the app's pattern are left out, badges come from the state digit, a device
        // not seen again ages out over two scan ends, and an empty list offers the demo.
        [Fact]
        public void DeviceListFiltersNamesAndAgesOutDevicesNotSeenAgain()
        {
            // The harness gets this hand-driven radio, so devices appear only when Discover is
            // called and scans end only when EndScan is called.
            var radio = new Radio();
            AppHarness.Start(radio: radio);
            Devices.PastGates();
            var list = (AvailableDevicesListViewModel)Devices.Menu(AppResources.ListOfDevices);
            // Nothing has been discovered yet, so the empty list offers the demo.
            Assert.True(list.NoDevicesAvailable);
            list.ScanningPeriod = 0;

            // Beacon_7 lacks the app's name pattern and is dropped, leaving two rows. Hall at -50
            // is stronger than Office at -70, so Hall comes first. The next assertions tie the D9
            // state part to both badges and the S2 part to neither.
            radio.Discover(new Radio.Device("LeyeS2_Office", -70), new Radio.Device("Beacon_7", -40), new Radio.Device("LeyeD9_Hall", -50));
            Assert.Equal(new[] { "Hall", "Office" }, list.Devices.Select(d => d.Name));
            Assert.True(list.Devices[0].IsProgrammed && list.Devices[0].IsInNetwork);
            Assert.False(list.Devices[1].IsProgrammed || list.Devices[1].IsInNetwork);

            // Ending the first scan keeps both rows, since both were seen during it.
            radio.EndScan();
            // The row's own IDevice is passed back, and that object carries the row's Id. Only
            // Hall is seen between the first and second scan ends.
            radio.Discover(list.Devices[0].Device);
            // Office has not been seen since the first end, so the second end drops it. Hall was
            // seen in between and stays.
            radio.EndScan();
            Assert.Equal(new[] { "Hall" }, list.Devices.Select(d => d.Name));
            // Hall has not been seen since the second end, so the third end drops it too and the
            // empty-list state comes back.
            radio.EndScan();
            Assert.True(list.NoDevicesAvailable);
        }

        // Blink writes 1 to the identify characteristic, closing the row ends it early with
        // 0, and the device, not the main connection, is disconnected again.
        [Fact]
        public void BlinkIdentifiesTheDeviceUntilTheRowIsClosed()
        {
            var list = Devices.DeviceList();
            var row = list.Devices.First(d => d.Name == "Hall");
            // The identify characteristic is cast to its mock so the test can read what was
            // written to it. Result blocks, which is acceptable here because the mock answers at
            // once.
            var identify = (IdentifyDeviceCharacteristicMock)row.Device.GetServiceAsync(UuidRegistry.Gatt.Service.IdentifyDevice).Result
                .GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.IdentifyDevice).Result;

            // The row is selected first, because deselecting it later is what ends the blink.
            list.SelectedDevice = row;
            row.BlinkingCommand.Execute(null);
            Assert.True(Devices.Until(() => row.IsBlinking));
            Assert.True(identify.IsBlinking);

            // Deselecting the row closes it. The test expects the 0 write, the idle row, a
            // disconnected device and still no active controller, so blinking never opened the
            // main connection.
            list.SelectedDevice = null;
            Assert.True(Devices.Until(() => !row.IsBlinking && !row.IsBusy));
            Assert.False(identify.IsBlinking);
            Assert.Equal(DeviceState.Disconnected, row.Device.State);
            Assert.Null(Mvx.Resolve<ILuxEyeControllerManager>().ActiveController);
        }

        // Connect makes the phone's device the active controller, Home takes its name;
        // Disconnect on its pinned row returns to no device.
        [Fact]
        public void ConnectAndDisconnectAPhonesDevice()
        {
            // Connects Hall in the admin flavour with the admin password and waits for Online.
            // Home then carries the device's name as its title.
            var controller = Devices.OnlineController(new SimulatedRadio());
            Assert.IsType<HomeViewModel>(AppHarness.Top);
            Assert.Equal("Hall", AppHarness.Top.Title);

            var list = (AvailableDevicesListViewModel)Devices.Menu(AppResources.ListOfDevices);
            // The connected device is pinned as the first row and is also the list's
            // ConnectedItem.
            Assert.Same(list.ConnectedItem, list.Devices[0]);
            // Toggling the connected row disconnects it. The wait is on the controller going
            // Offline.
            list.ConnectedItem.ToggleConnectionCommand.Execute(null);
            Assert.True(Devices.Until(() => controller.State == ControllerState.Offline));
            list.Close();
            AppHarness.Idle();
            // Once the list closes, Home falls back to its plain title because no device is
            // connected.
            Assert.Equal(AppResources.Home, AppHarness.Top.Title);
        }

        // The admin password is asked until it matches the device's, then stored.
        [Fact]
        public void WrongPasswordIsAskedAgainAndTheRightOneStored()
        {
            var list = Devices.DeviceList(radio: new SimulatedRadio());
            // Queued answers are taken in order. "Admin" answers the first prompt, whose message
            // is the device name, and Connect queues the right password for the second prompt,
            // which shows WrongPasword.
            AppHarness.Dialogs.Enqueue("Admin");
            var controller = Devices.Connect(list, DeviceMock.AdminPassword);

            Assert.Equal(ControllerState.Online, controller.State);
            var prompts = AppHarness.Dialogs.Shown.Where(d => d.Title == AppResources.DeviceAdminPassword).ToList();
            Assert.Equal(new[] { "Hall", AppResources.WrongPasword }, prompts.Select(p => p.Message));
            // Read runs the data-store call off the main thread. It checks that the accepted
            // password was stored for this controller's Id.
            Assert.Equal(DeviceMock.AdminPassword, Devices.Read(() => Mvx.Resolve<IPasswordDataStore>().GetAdminPasswordAsync(controller.Id)));
        }

        // The user app asks for the user password; a cancelled prompt resets the row.
        [Fact]
        public void CancelledPasswordPromptResetsTheRow()
        {
            // The user flavour asks for the user password. Nothing is queued for that prompt, and
            // the assertions expect the cancelled path.
            var list = Devices.DeviceList(AppType.User, new SimulatedRadio());
            var row = list.Devices.First(d => d.Name == "Hall");
            row.ToggleConnectionCommand.Execute(null);
            Assert.True(Devices.Until(() => !row.IsBusy));

            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.UserPassword);
            Assert.False(row.IsConnected || row.IsConnecting);
            // After the reset, every row's Connect button is enabled again, not only the tried
            // one.
            Assert.All(list.Devices, d => Assert.True(d.IsConnectButtonEnabled));
            Assert.Null(Mvx.Resolve<ILuxEyeControllerManager>().ActiveController);
        }

        // The admin app refuses a device without admin password after 120 operating hours.
        [Fact]
        public void DeviceWithoutAdminPasswordPastItsTimeIsRefused()
        {
            // The simulated device has neither an admin nor a user password.
            var list = Devices.DeviceList(radio: new SimulatedRadio(DeviceMock.DeviceInfoStates.IsNotFactoryNewNoAdminPwdNoUserPwd));
            var row = list.Devices.First(d => d.Name == "Hall");
            // The operating timer is stored before connecting as the four bytes of int 121, one
            // hour past the 120-hour limit.
            Devices.Store(row.Device, TopicIds.LiveData, LiveDataPropertyIds.OperationTimerPower, BitConverter.GetBytes(121));
            row.ToggleConnectionCommand.Execute(null);

            // Waits for the TimeExpired message, then checks that the device was disconnected and
            // no controller became active.
            Assert.True(Devices.Until(() => AppHarness.Dialogs.Shown.Any(d => d.Message == AppResources.TimeExpired)));
            Assert.Equal(DeviceState.Disconnected, row.Device.State);
            Assert.Null(Mvx.Resolve<ILuxEyeControllerManager>().ActiveController);
        }

        // Demo -> LUXeye D: the app acts as connected to a demo controller that holds the
        // single-office configuration.
        [Fact]
        public void DemoModeConnectsADemoControllerWithTheSingleOfficeConfiguration()
        {
            // Defaults are the admin flavour and DALI, so the demo picks LUXeye D.
            var controller = Devices.DemoController();

            Assert.Equal(ControllerState.Demo, controller.State);
            Assert.Equal(EsmxType.Dali, controller.Type);
            Assert.IsType<HomeViewModel>(AppHarness.Top);
            Assert.Equal(controller.Name, AppHarness.Top.Title);
            // A second controller wraps the same BLE device, so the name is read from the device's
            // own configuration and compared with the active controller's Configuration.
            var device = new LuxEyeController(controller.BleDevice);
            Assert.Equal("SingleOffice", Devices.Read(() => device.Configuration.Info.Name.GetAsync()));
            Assert.Equal("SingleOffice", controller.Configuration.Name);
        }

        // On/off toggles the lamp, the wheel sets its level, a level the device reports
        // moves the wheel.
        [Fact]
        public void ControlTabSwitchesAndDimsTheLight()
        {
            var controller = Devices.DemoController();
            var control = Devices.Tab<ControlTabViewModel>();
            Assert.Equal(SliderWheelType.OnOffSlider, control.ControlType);
            // Each call reads the level from the device through Read, because GetAsync waits on
            // the command queue that the pumped main loop runs.
            Func<byte> level = () => Devices.Read(() => controller.LightLevel.GetAsync());

            // A toggle that ends at level 0 means the demo lamp starts lit.
            control.ToggleLightCommand.Execute(null);
            Assert.True(Devices.Until(() => level() == 0));
            // Setting the wheel's property writes the level, and the device reports 40 back.
            control.LightIntensity = 40;
            Assert.True(Devices.Until(() => level() == 40));

            // A toggle made on the device side, not through the view model, must still move the
            // wheel to 0.
            Devices.Read(() => controller.LightState.SetAsync(LightState.Toggle));
            Assert.True(Devices.Until(() => control.LightIntensity == 0));
        }

        // Daylight regulation stops when a level is written and starts on its command.
        [Fact]
        public void ControlTabSwitchesDaylightRegulation()
        {
            Devices.OnlineController(new SimulatedRadio());
            var control = Devices.Tab<ControlTabViewModel>();
            Assert.True(control.IsLightRegulationAvailable);
            // Regulation reads as enabled once the tab has loaded the device state.
            Assert.True(Devices.Until(() => control.IsLightSensorEnabled));

            // The same command switches regulation off and then back on again.
            control.ToggleLightRegulationStateCommand.Execute(null);
            Assert.True(Devices.Until(() => !control.IsLightSensorEnabled));
            control.ToggleLightRegulationStateCommand.Execute(null);
            Assert.True(Devices.Until(() => control.IsLightSensorEnabled));
        }

        // Errors not muted, test mode, firmware and presentation mode are listed with their count;
        // resolving runs the item's action, stopping presentation mode only when confirmed.
        [Fact]
        public void NotificationsListTheDeviceStatesAndResolveThem()
        {
            var list = Devices.DeviceList(radio: new SimulatedRadio());
            var device = list.Devices.First(d => d.Name == "Hall").Device;
            // Errors 0b0110 set bits 1 and 2.
            Devices.Store(device, TopicIds.LiveData, LiveDataPropertyIds.DeviceErrors, 0b0110);
            // The filter 0b0010 mutes bit 1, leaving only bit 2. The ErrorIndex check below
            // expects bit 2 to be DaliUartNoDevice.
            Devices.Store(device, TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.ErrorFilter, 0b0010);
            // The tab lists this switch-off delay as PIR test mode. Resolving it writes 900 back.
            Devices.Store(device, TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime, BitConverter.GetBytes((ushort)32767));
            // The presentation mode flag is set to 1 before connecting, so it appears among the
            // notifications.
            Devices.Store(device, TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PresentationMode, 1);
            Devices.Connect(list, DeviceMock.AdminPassword);
            var tab = Devices.Tab<NotificationsTabViewModel>();
            Func<NotificationType, NotificationViewModel> item = type => tab.Notifications.FirstOrDefault(n => n.Type == type);

            // The four items are the unmuted error, PIR test mode, presentation mode and firmware
            // update. The counter shows them as text.
            Assert.True(Devices.Until(() => tab.Notifications.Count == 4));
            Assert.Equal("4", tab.NotificationCounter);
            Assert.Equal(Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors.ErrorIndex.DaliUartNoDevice, item(NotificationType.DeviceError).ErrorIndex);

            // Resolving the error opens the no-DALI troubleshooting page. Closing it returns to
            // the tab for the next items.
            item(NotificationType.DeviceError).OnResolveCommand.Execute(null);
            AppHarness.Idle();
            Assert.IsType<NoDaliTroubleshootingViewModel>(AppHarness.Top);
            AppHarness.Top.Close();
            AppHarness.Idle();

            item(NotificationType.PirTestMode).OnResolveCommand.Execute(null);
            Assert.True(Devices.Until(() => item(NotificationType.PirTestMode) == null));
            Assert.Equal(900, BitConverter.ToUInt16(Devices.Stored(device, TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime), 0));

            // A false answer to the confirm leaves presentation mode on, with its item still
            // listed and the flag still 1.
            AppHarness.Dialogs.Enqueue(false);
            item(NotificationType.PresentationMode).OnResolveCommand.Execute(null);
            AppHarness.Idle();
            Assert.NotNull(item(NotificationType.PresentationMode));
            Assert.Equal(1, Devices.Stored(device, TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PresentationMode)[0]);
            AppHarness.Dialogs.Enqueue(true);
            item(NotificationType.PresentationMode).OnResolveCommand.Execute(null);
            Assert.True(Devices.Until(() => item(NotificationType.PresentationMode) == null));
            Assert.Equal(0, Devices.Stored(device, TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PresentationMode)[0]);
            // Test mode and presentation mode are resolved, leaving the error and firmware update,
            // so the count is 2.
            Assert.Equal("2", tab.NotificationCounter);

            item(NotificationType.FirmwareUpdate).OnResolveCommand.Execute(null);
            AppHarness.Idle();
            // The page is matched by type name only.
            Assert.Equal("UpdateFirmwareViewModel", AppHarness.Top.GetType().Name);
        }

        /// <summary>A phone's radio whose finds and scan ends the test gives.</summary>
        private class Radio : IBluetoothLE, IAdapter
        {
            /// <summary>
            /// Discover raises events without adding to this list, so DiscoveredDevices stays
            /// empty. The app learns of devices only through DeviceDiscovered.
            /// </summary>
            private readonly List<IDevice> _found = new List<IDevice>();
            public BluetoothState State => BluetoothState.On;
            public bool IsAvailable => true;
            public bool IsOn => true;
            /// <summary>
            /// One object serves as both the Bluetooth entry point and its adapter.
            /// </summary>
            public IAdapter Adapter => this;
            public bool IsScanning { get; private set; }
            public IReadOnlyList<IDevice> DiscoveredDevices => _found;
            public event EventHandler<BluetoothStateChangedArgs> StateChanged;
            public event EventHandler<DeviceEventArgs> DeviceDiscovered;
            public event EventHandler<DeviceEventArgs> DeviceConnected;
            public event EventHandler<DeviceEventArgs> DeviceDisconnected;
            public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
            public event EventHandler ScanTimeoutElapsed;

            /// <summary>
            /// Raises DeviceDiscovered once per device, then Idle lets the main-loop work it
            /// started finish before the test asserts.
            /// </summary>
            public void Discover(params IDevice[] devices)
            {
                foreach (var device in devices)
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                AppHarness.Idle();
            }

            /// <summary>
            /// Clears IsScanning before raising ScanTimeoutElapsed, as a scan that ran out would,
            /// so handlers see the scan as over.
            /// </summary>
            public void EndScan()
            {
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
                AppHarness.Idle();
            }

            public Task StartScanningForDevicesAsync() { IsScanning = true; return Task.CompletedTask; }
            public Task StopScanningForDevicesAsync() { IsScanning = false; return Task.CompletedTask; }
            /// <summary>
            /// Connecting throws, so tests with this radio never connect. Disconnect completes at
            /// once, so any disconnect the list makes succeeds.
            /// </summary>
            public Task ConnectToDeviceAsync(IDevice device) => throw new NotSupportedException();
            public Task DisconnectDeviceAsync(IDevice device) => Task.CompletedTask;
            public Task<IDevice> ConnectToKnownDeviceAsync(Guid id, CancellationToken token) => throw new NotSupportedException();

            public class Device : IDevice
            {
                public Device(string name, int rssi) { Name = name; Rssi = rssi; }
                /// <summary>
                /// Each instance gets a new Id. Rediscovering a device means passing the same
                /// object again, not a new one with the same name.
                /// </summary>
                public Guid Id { get; } = Guid.NewGuid();
                public string Name { get; }
                public DeviceState State => DeviceState.Disconnected;
                public int Rssi { get; }
                public Task<bool> UpdateRssiAsync() => Task.FromResult(true);
                /// <summary>
                /// No services are returned, so anything that asks for one gets null.
                /// </summary>
                public Task<IService> GetServiceAsync(Guid id) => Task.FromResult<IService>(null);
            }
        }
    }

    /// <summary>Connected controllers from the app's start, for the device jobs' tests.</summary>
    internal static class Devices
    {
        /// <summary>Runs the main thread until the condition holds (or the limit passes).</summary>
        internal static bool Until(Func<bool> condition, int seconds = 5)
        {
            // The condition is checked before each pump, so a condition that already holds returns
            // at once without running the loop.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
                MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(20), TimeSpan.FromMilliseconds(100));
            // The condition is evaluated once more after the loop, so the result is false only
            // when it still fails at the deadline. Callers assert on it.
            return condition();
        }

        /// <summary>Reads from a device off the main thread, running the main loop, where the queue runs the device commands, until it is done.</summary>
        internal static T Read<T>(Func<Task<T>> read)
        {
            // Task.Run moves the whole await chain off the main thread, while Until pumps the main
            // loop that runs the device commands. A faulted read rethrows from Result wrapped in
            // AggregateException.
            var task = Task.Run(read);
            Until(() => task.IsCompleted, 30);
            return task.Result;
        }

        /// <summary>
        /// Wraps a write in a bool-returning read so it shares the same pumping and waiting.
        /// </summary>
        internal static void Read(Func<Task> write) => Read(async () => { await write(); return true; });

        /// <summary>The first-start gates (agreement; the user in the admin app).</summary>
        internal static void PastGates() => Gates.Pass();

        /// <summary>Taps the menu entry with this title, as the menu's list does.</summary>
        internal static BaseViewModel Menu(string title)
        {
            // The menu is the master page. Its first ListView in the logical tree is the menu's
            // list.
            var menu = (ContentPage)AppHarness.Presenter.RootMasterDetailPage.Master;
            var list = Descendants(menu).OfType<ListView>().First();
            // Setting SelectedItem to the matching menu item acts like a tap. Idle then lets the
            // navigation finish, so Top is the opened page's view model.
            list.SelectedItem = ((MasterDetailViewModel)menu.BindingContext).MenuItems.First(m => m.Title == title);
            AppHarness.Idle();
            return AppHarness.Top;
        }

        /// <summary>The view model of a Home tab (Control, Notifications).</summary>
        internal static T Tab<T>() where T : BaseViewModel
        {
            // Home is the TabbedPage at the root of the detail NavigationPage. The first tab whose
            // binding context has type T is returned.
            var home = (TabbedPage)((NavigationPage)AppHarness.Presenter.RootMasterDetailPage.Detail).RootPage;
            return home.Children.Select(c => c.BindingContext).OfType<T>().First();
        }

        /// <summary>Started app, past the gates, with its device list open and scanned.</summary>
        internal static AvailableDevicesListViewModel DeviceList(AppType flavour = AppType.Admin, SimulatedRadio radio = null)
        {
            AppHarness.Start(flavour, radio: radio);
            PastGates();
            var list = (AvailableDevicesListViewModel)Menu(AppResources.ListOfDevices);
            // The result of Until is not checked, so a list with fewer than two rows is still
            // returned after five seconds.
            Until(() => list.Devices.Count == 2);
            return list;
        }

        /// <summary>The app in demo mode (Demo, LUXeye D or S) from its start.</summary>
        internal static ILuxEyeController DemoController(AppType flavour = AppType.Admin, bool dali = true)
        {
            var list = DeviceList(flavour);
            list.GoInDemoModeCommand.Execute(null);
            AppHarness.Idle();
            // Demo mode first opens the page that asks for the device type. The cast fails if that
            // page is not on top.
            var select = (SelectEsmxTypeViewModel)AppHarness.Top;
            (dali ? select.SelectLeDDeviceCommand : select.SelectLeSDeviceCommand).Execute(null);
            var manager = Mvx.Resolve<ILuxEyeControllerManager>();
            // Waits for the active controller to report Demo, then Idle lets Home settle before
            // returning.
            Until(() => manager.ActiveController?.State == ControllerState.Demo);
            AppHarness.Idle();
            return manager.ActiveController;
        }

        /// <summary>
        /// The app, from its start, connected to a device of the radio ("Hall", DALI, or "Office",
        /// switch) with the device's password: Online.
        /// </summary>
        internal static ILuxEyeController OnlineController(SimulatedRadio radio, AppType flavour = AppType.Admin, string name = "Hall")
        {
            // The admin flavour answers with the admin password and the user flavour with the user
            // password.
            return Connect(DeviceList(flavour, radio), flavour == AppType.Admin ? DeviceMock.AdminPassword : DeviceMock.UserPassword, name);
        }

        /// <summary>Connect on a listed device, answering the password prompt with this password.</summary>
        internal static ILuxEyeController Connect(AvailableDevicesListViewModel list, string password, string name = "Hall")
        {
            // The answer is queued before Connect runs, so the password prompt finds it waiting.
            AppHarness.Dialogs.Enqueue(password);
            list.Devices.First(d => d.Name == name).ToggleConnectionCommand.Execute(null);
            var manager = Mvx.Resolve<ILuxEyeControllerManager>();
            Until(() => manager.ActiveController?.State == ControllerState.Online);
            AppHarness.Idle();
            return manager.ActiveController;
        }

        /// <summary>A property value the simulated device behind a phone's device holds.</summary>
        internal static byte[] Stored(IDevice device, TopicIds topic, Enum property)
            => SimulatedRadio.Simulation(device).PropertyStorage[(int)topic << 8 | Convert.ToByte(property)];

        /// <summary>
        /// Storage keys are the topic shifted left eight bits ORed with the property's byte value.
        /// A topic of 2 with property 7 gives 2·256+7 = 519. Convert.ToByte throws for a property
        /// value above 255.
        /// </summary>
        internal static void Store(IDevice device, TopicIds topic, Enum property, params byte[] value)
            => SimulatedRadio.Simulation(device).PropertyStorage[(int)topic << 8 | Convert.ToByte(property)] = value;

        /// <summary>
        /// Walks the logical tree depth-first, yielding each child before that child's own
        /// descendants.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }
    }
}
