/*
 * Drives the configuration screens end to end through the harness: a simulated or demo controller
 * is brought online, the local parameter editor or the My configurations list is opened, and the
 * tests act through commands, entry texts and list selection, then check the bytes the device
 * stores and the rows of the configuration store. The helpers share static state: the harness's
 * dialog recorder, presenter and topmost view model, and the store resolved from the container.
 * Answers for dialogs are queued before the command that raises them, and the main loop is idled
 * before results are read, since commands finish on it. The constructor shortens the parameter
 * handler's wait before reading back and Dispose restores it; xUnit builds one instance per test,
 * so the change is bounded by that one test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Views;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    // Local parameters (the configuration editor), profiles, My configurations.
    public class ConfigurationJobsTests : IDisposable
    {
        // Simulated devices answer at once: no wait before reading back.
        private readonly int _delayBeforeRead = PcsParameterHandler.DelayTimeBeforeRead;

        /// <summary>
        /// A static is changed here, so Dispose must restore it, or the short delay would leak into
        /// tests of other classes.
        /// </summary>
        public ConfigurationJobsTests() => PcsParameterHandler.DelayTimeBeforeRead = 10;

        public void Dispose() => PcsParameterHandler.DelayTimeBeforeRead = _delayBeforeRead;

        /// <summary>
        /// Resolved on every access rather than cached, so it reaches the store of the app started
        /// in the current test.
        /// </summary>
        private static IConfigurationDataStore Store => Mvx.Resolve<IConfigurationDataStore>();

        private static T Await<T>(Task<T> task)
        {
            // Pumps through Devices.Until instead of blocking at once; Result is read only once
            // the task is complete, and a faulted task throws an AggregateException here.
            Devices.Until(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>
        /// Stores a Toilet-profile row with the given name and type; ContinueWith maps the insert's
        /// task to a Task of 0 so the generic Await helper can wait on it.
        /// </summary>
        private static void Keep(string name, EsmxType type) =>
            Await(Store.InsertAsync(new Configuration(ProfileType.Toilet, type) { Name = name }).ContinueWith(t => 0));

        private static T Run<T>(System.Windows.Input.ICommand command)
        {
            // Executed with a null parameter; the idle lets the navigation it starts finish before
            // the topmost view model is checked and returned, e.g.
            // Run<SaveConfigurationViewModel>(editor.SaveCommand) gives the save page.
            command.Execute(null);
            AppHarness.Idle();
            return Assert.IsType<T>(AppHarness.Top);
        }

        // A simulated device ("Hall": D, "Office": S) connected online, its configuration renamed.
        private static DeviceMock Online(string device, string configurationName = null)
        {
            // A fresh SimulatedRadio is used per call; the device is picked by its listed name.
            var item = Devices.DeviceList(radio: new SimulatedRadio()).Devices.First(d => d.Name == device);
            var simulation = SimulatedRadio.Simulation(item.Device);
            if (configurationName != null)
                simulation.PropertyStorage[0x0300] = Encoding.UTF8.GetBytes(configurationName);
            // Queued before the connect command so the password prompt it raises finds an answer.
            AppHarness.Dialogs.Enqueue(DeviceMock.AdminPassword);
            item.ToggleConnectionCommand.Execute(null);
            // The home page on top is taken as the end of connecting.
            Devices.Until(() => AppHarness.Top is HomeViewModel);
            return simulation;
        }

        /// <summary>
        /// dali false gives the other controller type, the LUXeye S in the test further down.
        /// </summary>
        private static DeviceMock Demo(bool dali = true) => (DeviceMock)Devices.DemoController(dali: dali).BleDevice;

        private static CurrentConfigurationViewModel LocalParameters() =>
            Assert.IsType<CurrentConfigurationViewModel>(Devices.Menu(AppResources.LocalParameters));

        /// <summary>
        /// Size 1 reads the first byte; any other size reads two bytes in BitConverter's order
        /// (little-endian on usual hardware), so {0x78, 0x00} gives 120.
        /// </summary>
        private static int Stored(DeviceMock device, int id, int size = 1) =>
            size == 1 ? device.PropertyStorage[id][0] : BitConverter.ToUInt16(device.PropertyStorage[id], 0);

        /// <summary>
        /// Trailing zero bytes are dropped, so a padded name compares equal to the plain string.
        /// </summary>
        private static string StoredName(DeviceMock device) => Encoding.UTF8.GetString(device.PropertyStorage[0x0300]).TrimEnd('\0');

        // The device's configuration in the editor; an unknown name is offered for saving.
        // A cancelled or empty name changes nothing; a name goes to the device and the row.
        [Fact]
        public void AnUnknownConfigurationOnTheDeviceIsOfferedForSaving()
        {
            // "Lobby" matches no stored row, which makes the editor treat the device's
            // configuration as new.
            var device = Online("Hall", "Lobby");
            // The yes for the new-configuration question is queued before the editor opens, since
            // opening asks it.
            AppHarness.Dialogs.Enqueue(true);

            var editor = LocalParameters();

            var form = Descendants(AppHarness.Presenter.TryGetTopmostView()).OfType<ConfigurationBaseView>().Single();
            Assert.Same(editor, form.BindingContext);
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.NewConfigurationDetected);
            // CanSave is read right after the offer was accepted.
            Assert.False(editor.CanSave);

            // This first run has no answer queued and stands for the cancelled prompt; the next
            // one gets an empty name; both leave "Lobby".
            editor.EditNameCommand.Execute(null);
            AppHarness.Dialogs.Enqueue("");
            editor.EditNameCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Lobby", editor.CurrentConfigurationName);
            AppHarness.Dialogs.Enqueue("Hall room");
            editor.EditNameCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Hall room", StoredName(device));
            // The renamed configuration is the single stored row, so the rename updated the row
            // saved on opening rather than adding one.
            Assert.Equal("Hall room", Await(Store.LoadAllAsync()).Single().Name);
        }

        // A field writes its parameter, its group is marked modified against the preset;
        // "set manually" writes the switch-on level; motion detection off turns standby off; the
        // switch-on limit row writes the regulation value, the switch-off limit row the tolerance.
        [Fact]
        public void ChangingAFieldWritesItToTheDevice()
        {
            var device = Online("Hall");
            var editor = LocalParameters();

            // Setting the entry's text is enough to write register 0x0502 as two bytes.
            Limit(AppResources.SwitchOnLimit).Text = "120";
            AppHarness.Idle();

            Assert.Equal(120, Stored(device, 0x0502, 2));
            Assert.True(editor.IsLightSensorGroupModified);
            Assert.False(editor.IsMotionDetectionGroupModified);
            Assert.True(editor.CanSave);
            // name, description, light sensor, its two limits, motion (the D's push button dims:
            // advanced differs)
            var markers = Descendants(AppHarness.Presenter.TryGetTopmostView()).OfType<ModifyMarkerLabel>();
            // The query is lazy, so the assertion at the end of this test enumerates the markers
            // again and sees their current visibility.
            Assert.Equal(new[] { false, false, true, true, false, false }, markers.Take(6).Select(m => m.IsVisible));

            // The switch-on level page opens on top; its save returns to the editor and writes
            // 0x040A.
            var level = Run<SwitchOnLevelViewModel>(editor.SetManuallyCommand);
            level.LightLevel = 40;
            level.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(40, Stored(device, 0x040A));
            Assert.Same(editor, AppHarness.Top);

            editor.ActivateStandbyLevel.Value = true;
            AppHarness.Idle();
            Assert.Equal(1, Stored(device, 0x0403));
            // Motion detection off writes 0 to 0x0501 and also sets standby (0x0403) back to 0,
            // though it was just turned on.
            editor.MotionDetectionActive.Value = false;
            AppHarness.Idle();
            Assert.Equal((0, 0), (Stored(device, 0x0501), Stored(device, 0x0403)));
            // The switch-off row shows regulation value plus tolerance: 120 + 10 = 130 with the
            // device's tolerance of 10.
            Assert.Equal("130", Limit(AppResources.SwitchOffLimit).Text);
            Limit(AppResources.SwitchOffLimit).Text = "160";
            AppHarness.Idle();
            // The tolerance register takes switch-off minus regulation value: 160 − 120 = 40.
            Assert.Equal(40, Stored(device, 0x040E));
            // Index 4 is the switch-off limit marker, hidden before and now shown.
            Assert.True(markers.ElementAt(4).IsVisible);
        }

        // The six presets and own profiles of the type; the chosen one applied, unmodified.
        [Fact]
        public void ApplyingAProfileWritesItToTheDevice()
        {
            var device = Demo();
            // An own Dali profile gives the selection list its second group with one entry beside
            // the six presets.
            Keep("Mine", EsmxType.Dali);
            var editor = LocalParameters();

            var select = Run<SelectConfigurationViewModel>(editor.SelectBasisConfigurationCommand);
            Assert.Equal(new[] { 6, 1 }, select.ProfileList.Select(g => g.Count));
            // Queued before choosing, since the choice raises the apply confirmation.
            AppHarness.Dialogs.Enqueue(true);
            Choose(nameof(ProfileType.Corridors));

            Assert.Same(editor, AppHarness.Top);
            Assert.Single(AppHarness.Dialogs.Shown, d => d.Title == AppResources.ConfirmApplyProfile);
            Assert.Equal(nameof(ProfileType.Corridors), StoredName(device));
            // Register 0x0500 takes the Corridors preset's value of 300 as two bytes.
            Assert.Equal(300, Stored(device, 0x0500, 2));
            Assert.Equal(ProfileType.Corridors.GetLocalizedProfileTypeName(), editor.CurrentConfigurationName);
            Assert.False(editor.IsConfigurationModified);
        }

        // A preset is saved as profile; the page refuses an empty or preset name and a
        // profile-type description, and asks before overwriting: the row, the device's name.
        [Fact]
        public void SavingAPresetAsAProfile()
        {
            var device = Demo();
            Keep("Mine", EsmxType.Dali);
            var editor = LocalParameters();
            var saveAs = Run<SaveConfigurationViewModel>(editor.SaveCommand);
            // The save page starts with an empty name and description even for a preset.
            Assert.Equal(("", ""), (saveAs.Name, saveAs.Description));
            void Save(string name, string description)
            {
                saveAs.Name = name;
                saveAs.Description = description;
                saveAs.SaveCommand.Execute(null);
                AppHarness.Idle();
            }

            // Each refused save raises one alert: empty fields, the preset's enum name, its
            // localized name, and a description equal to a profile type name, in this order.
            Save("", "");
            Save(nameof(ProfileType.SingleOffice), "");
            Save(ProfileType.Stairs.GetLocalizedProfileTypeName(), "");
            Save("Mine", nameof(ProfileType.Toilet));
            Assert.Equal(new[] { AppResources.MandatoryFieldsError, AppResources.NotAllowedConfigurationName, AppResources.NotAllowedConfigurationName, AppResources.NotAllowedConfigurationDescription },
                AppHarness.Dialogs.Shown.Where(d => d.Kind == "Alert").Select(d => d.Message));
            // Nothing is queued for the overwrite question, so this save stops there and the page
            // stays on top.
            Save("Mine", "Kept");
            Assert.Same(saveAs, AppHarness.Top);
            AppHarness.Dialogs.Enqueue(true);
            // With yes queued the same save overwrites the row, and the editor comes back on top.
            Save("Mine", "Kept");

            Assert.Equal(2, AppHarness.Dialogs.Shown.Count(d => d.Title == AppResources.NameAlreadyExists));
            Assert.Same(editor, AppHarness.Top);
            var row = Await(Store.LoadAllAsync()).Single();
            // RegulationValue 80 was never edited here; it is carried over from the preset being
            // saved.
            Assert.Equal(("Mine", "Kept", (ushort)80), (row.Name, row.Description, row.RegulationValue));
            Assert.Equal("Mine", StoredName(device));
            Assert.Equal("Mine", editor.CurrentConfigurationName);
            Assert.False(editor.CanSave);
        }

        // A level wheel with nothing to save keeps its save button hidden after a touch on it.
        [Fact]
        public void HiddenSaveButtonOfTheLevelWheelStaysHiddenAfterATouch()
        {
            // The renderer is built by hand, outside any page, on a started app.
            AppHarness.Start();
            var wheel = new JogWheelRenderer();
            wheel.SetElement(new SliderWheelView { Type = SliderWheelType.SaveSlider, IsButtonVisible = false });
            // A down and an up at the origin form one touch on the wheel.
            wheel.Control.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
            wheel.Control.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
            Assert.Equal(ViewStates.Invisible, wheel.Control.CenterButtonLayout.Visibility);
        }

        // Advanced calibration writes the chosen level (at least 10; a negative calculated
        // value leaves it); auto-calibration starts the device's (reads back after 7 s, not waited).
        [Fact]
        public void CalibrationOfALuxEyeD()
        {
            var device = Demo();
            // Register 0x0708 holds -1 as four bytes, the negative calculated value that must
            // leave the level alone.
            device.PropertyStorage[0x0708] = BitConverter.GetBytes(-1);
            var editor = LocalParameters();

            var advanced = Run<AdvancedLightCalibrationViewModel>(editor.AdvancedCommand);
            // Opening the page shows a loading dialog; the checks wait until it closes.
            Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            Assert.Equal(1, Stored(device, 0x0202));
            // 4 lies below the minimum of 10, so the stored switch-on limit becomes 10.
            advanced.LightLevel = 4;
            advanced.SaveCommand.Execute(null);
            // The condition is never true, so this only pumps until its limit of 1 runs out,
            // giving the save time to finish.
            Devices.Until(() => false, 1);
            Assert.Same(editor, AppHarness.Top);
            Assert.Equal(10, Stored(device, 0x0502, 2));

            // Removing 0x0202 lets the next check show that auto-calibration writes it anew.
            device.PropertyStorage.Remove(0x0202);
            AppHarness.Dialogs.Enqueue(true);
            editor.AutoCalibrateCommand.Execute(null);
            AppHarness.Idle();
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.AutoCalibrationTitle);
            Assert.Equal(1, Stored(device, 0x0202));
            // The loading dialog is still up because the read-back after 7 s is not waited for.
            Assert.Equal(AppResources.PleaseWait, AppHarness.Dialogs.LoadingTitle);
        }

        // The advanced calibration of a LUXeye S shows its two limits in percent pickers.
        [Fact]
        public void AdvancedCalibrationOfALuxEyeSShowsItsLimits()
        {
            Demo(dali: false);
            var editor = LocalParameters();

            var advanced = Run<AdvancedLightCalibrationLuxEyeSViewModel>(editor.AdvancedCommand);
            var pickers = Descendants(AppHarness.Presenter.TryGetTopmostView()).OfType<PercentPicker>();
            // The two limits of the S show as 100 and 125 percent.
            Assert.Equal(new[] { 100, 125 }, pickers.Select(p => p.Percent));

            advanced.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Same(editor, AppHarness.Top);
        }

        // The PIR test runs while its dialog shows, Stop ends it; stop test mode: 900 s.
        [Fact]
        public void MotionTestRunsUntilStopped()
        {
            var device = Demo();
            var editor = LocalParameters();
            AppHarness.Dialogs.Enqueue(true);

            editor.MotionDetectionTestCommand.Execute(null);
            AppHarness.Idle();
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.MotionDetectionTestTitle);
            // Starting the test writes 1 to 0x0203; 0x0204 stays absent until Stop.
            Assert.Equal(1, Stored(device, 0x0203));
            Assert.Equal(AppResources.MotionDetectionTestActive, AppHarness.Dialogs.LoadingTitle);
            Assert.False(device.PropertyStorage.ContainsKey(0x0204));

            // Cancel on the loading dialog is the Stop button; it writes 1 to 0x0204 and closes
            // the dialog.
            AppHarness.Dialogs.PressCancel();
            AppHarness.Idle();
            Assert.Equal(1, Stored(device, 0x0204));
            Assert.False(AppHarness.Dialogs.IsLoading);

            // A switch-off delay of 32767 is what puts the editor in test mode.
            editor.SwitchOffDelayValue.Value = 32767;
            AppHarness.Idle();
            Assert.True(editor.IsTestMode);
            editor.StopTestModeCommand.Execute(null);
            AppHarness.Idle();
            // Stopping test mode writes a switch-off delay of 900 to 0x0500.
            Assert.Equal(900, Stored(device, 0x0500, 2));
            Assert.False(editor.IsTestMode);
        }

        /// <summary>
        /// Starts the app, goes past the gates, stores each name as a Switch row, then opens
        /// Storage and its My configurations item.
        /// </summary>
        private static ManageConfigurationsViewModel MyConfigurations(params string[] names)
        {
            AppHarness.Start();
            Devices.PastGates();
            foreach (var name in names)
                Keep(name, EsmxType.Switch);
            var storage = Assert.IsType<StorageViewModel>(Devices.Menu(AppResources.Storage));
            return Run<ManageConfigurationsViewModel>(storage.StorageItems.First(i => i.Name == AppResources.MyConfigurations).ClickItemCommand);
        }

        // + → type → starting profile → edit (the limits too) → save as: a new row; no
        // save unchanged.
        [Fact]
        public void ANewProfileIsMadeOffline()
        {
            var list = MyConfigurations();

            var type = Run<SelectEsmxTypeViewModel>(list.AddNewConfigurationCommand);
            var start = Run<SelectConfigurationViewModel>(type.SelectLeDDeviceCommand);
            Choose(nameof(ProfileType.Stairs));
            var editor = Assert.IsType<ConfigurationViewModel>(AppHarness.Top);
            // Saving stays disabled until something differs from the starting profile.
            Assert.False(editor.SaveCommand.CanExecute(null));

            // The standby time belongs to the advanced settings group, so that group alone is
            // checked as modified.
            editor.StandByTime.Value = 120;
            Assert.True(editor.IsAdvancedSettingsGroupModified);
            Limit(AppResources.SwitchOnLimit).Text = "200";
            // Switch-off 260 against switch-on 200 gives the tolerance of 60 checked below.
            Limit(AppResources.SwitchOffLimit).Text = "260";
            var saveAs = Run<SaveConfigurationViewModel>(editor.SaveCommand);
            saveAs.Name = "Stairs B";
            saveAs.SaveCommand.Execute(null);
            AppHarness.Idle();

            Assert.Same(list, AppHarness.Top);
            var row = Await(Store.LoadAsync("Stairs B"));
            // Dali follows from the type chosen on the first page, and standby level 50 from the
            // Stairs profile, which the test does not edit.
            Assert.Equal((EsmxType.Dali, (byte)50, (ushort)120), (row.Type, row.StandByLevel, row.StandByTime));
            Assert.Equal(((ushort)200, (byte)60), (row.RegulationValue, row.Tolerance));
            Assert.Equal(new[] { "Stairs B" }, list.Items.Select(i => i.Name));
        }

        // Profiles listed by name, searched, deleted (one, or the selected ones).
        [Fact]
        public void MyConfigurationsListsSearchesAndDeletesProfiles()
        {
            var list = MyConfigurations("Stairs B", "Alpha", "Office", "Hall");

            // Rows come back sorted by name whatever the insert order.
            Assert.Equal(new[] { "Alpha", "Hall", "Office", "Stairs B" }, list.Items.Select(i => i.Name));
            // The search is case-insensitive on part of the name: "OFF" finds "Office".
            list.SearchText = "OFF";
            Assert.Equal(new[] { "Office" }, list.Items.Select(i => i.Name));
            list.SearchText = "";

            // Deletes "Alpha"; Skip(1) then passes over "Hall" and selects "Office" and "Stairs
            // B".
            list.DeleteItemCommand.Execute(list.Items[0]);
            AppHarness.Idle();
            foreach (var item in list.Items.Skip(1))
            {
                // Both the flag and the item's select action are used, as a tap on the item would
                // do.
                item.SetSelected(true);
                item.SelectItemAction(item);
            }
            list.DeleteSelectedItemsCommand.Execute(null);
            AppHarness.Idle();

            Assert.Equal(new[] { "Hall" }, list.Items.Select(i => i.Name));
            Assert.Equal(new[] { "Hall" }, Await(Store.LoadAllAsync()).Select(c => c.Name));
        }

        private static void Choose(string name)
        {
            // Profiles are searched across all groups, presets and own ones alike, by their
            // configuration name.
            var page = AppHarness.Presenter.TryGetTopmostView();
            var profiles = ((SelectConfigurationViewModel)page.BindingContext).ProfileList.SelectMany(g => g);
            // Setting SelectedItem acts as a tap on the row; the idle lets the choice finish.
            Descendants(page).OfType<ListView>().Single().SelectedItem = profiles.First(p => p.Configuration.Name == name);
            AppHarness.Idle();
        }

        // The numeric entry of a row of the configuration form on top.
        private static Entry Limit(string title) =>
            Descendants(Descendants(AppHarness.Presenter.TryGetTopmostView()).OfType<Syrovio.LUXeye.Core.Controls.Cells.ListItemView>().Single(r => r.Title == title)).OfType<Entry>().Single();

        /// <summary>
        /// Depth-first, each child before its own descendants, so OfType keeps the layout order
        /// that the marker index checks rely on.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
