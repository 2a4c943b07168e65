using System;
using System.Linq;
using System.Text;
using Android.StandIn;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    // Jobs 17-24: the configuration editor (Local parameters), profiles and My configurations.
    public class ConfigurationJobsTests : IDisposable
    {
        // The simulated devices answer at once: no need to wait the real device's time before
        // reading back what was written.
        private readonly int _delayBeforeRead = PcsParameterHandler.DelayTimeBeforeRead;

        public ConfigurationJobsTests() => PcsParameterHandler.DelayTimeBeforeRead = 10;

        public void Dispose() => PcsParameterHandler.DelayTimeBeforeRead = _delayBeforeRead;

        private static IConfigurationDataStore Store => Mvx.Resolve<IConfigurationDataStore>();

        private static T Await<T>(System.Threading.Tasks.Task<T> task)
        {
            Devices.Until(() => task.IsCompleted);
            return task.Result;
        }

        private static T Run<T>(System.Windows.Input.ICommand command)
        {
            command.Execute(null);
            AppHarness.Idle();
            return Assert.IsType<T>(AppHarness.Top);
        }

        // A device of the phone's radio ("Hall" LUXeye D or "Office" LUXeye S) connected online,
        // its configuration first renamed when a name is given.
        private static DeviceMock ConnectOnline(string device, string configurationName = null)
        {
            var item = Devices.DeviceList(radio: new SimulatedRadio()).Devices.First(d => d.Name == device);
            var simulation = SimulatedRadio.Simulation(item.Device);
            if (configurationName != null)
                simulation.PropertyStorage[0x0300] = Encoding.UTF8.GetBytes(configurationName);
            AppHarness.Dialogs.Enqueue(DeviceMock.AdminPassword);
            item.ToggleConnectionCommand.Execute(null);
            Devices.Until(() => AppHarness.Top is HomeViewModel);
            return simulation;
        }

        private static CurrentConfigurationViewModel LocalParameters()
        {
            return Assert.IsType<CurrentConfigurationViewModel>(Devices.Menu(AppResources.LocalParameters));
        }

        private static int Stored(DeviceMock device, int topic, int property, int size = 1)
        {
            var data = device.PropertyStorage[(topic << 8) | property];
            return size == 1 ? data[0] : BitConverter.ToUInt16(data, 0);
        }

        // Job 17, demo: Local parameters shows the demo controller's configuration in the editor.
        [Fact]
        public void LocalParametersShowTheDemoControllersConfiguration()
        {
            Devices.DemoController();

            var editor = LocalParameters();

            var page = (CurrentConfigurationView)((NavigationPage)((MasterDetailPage)AppHarness.Presenter.MvxFormsApp.MainPage).Detail).CurrentPage;
            var form = ((Grid)page.Content).Children.OfType<ConfigurationBaseView>().Single();
            Assert.True(form.IsVisible);
            Assert.Same(editor, form.BindingContext);
            Assert.Equal(ProfileType.SingleOffice.GetLocalizedProfileTypeName(), editor.CurrentConfigurationName);
            Assert.Equal(80, editor.DayLightRegulationValue.Value);
            Assert.True(editor.MotionDetectionActive.Value);
            Assert.False(editor.IsConfigurationModified);
        }

        // Job 17, online: the configuration is read from the device; a name no stored or preset
        // profile has is offered for saving (a new row); saving it again updates that row.
        [Fact]
        public void AnUnknownConfigurationOnTheDeviceIsOfferedForSaving()
        {
            ConnectOnline("Hall", "Lobby");
            AppHarness.Dialogs.Enqueue(true);

            var editor = LocalParameters();

            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.NewConfigurationDetected);
            Assert.Equal("Lobby", editor.CurrentConfigurationName);
            Assert.Equal(80, Await(Store.LoadAsync("Lobby")).RegulationValue);
            Assert.False(editor.CanSave);

            editor.DayLightRegulationValue.Value = 120;
            AppHarness.Idle();
            editor.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(120, Await(Store.LoadAllAsync()).Single().RegulationValue);
            Assert.False(editor.IsConfigurationModified);
        }

        // Job 18: editing a field writes that one parameter and marks its group modified against
        // the baseline; "set manually" writes the switch-on level.
        [Fact]
        public void ChangingAFieldWritesItToTheDevice()
        {
            var device = ConnectOnline("Hall");
            var editor = LocalParameters();

            editor.DayLightRegulationValue.Value = 120;
            AppHarness.Idle();

            Assert.Equal(120, Stored(device, 0x05, 0x02, 2));
            Assert.True(editor.IsLightSensorGroupModified);
            Assert.False(editor.IsMotionDetectionGroupModified);
            Assert.True(editor.CanSave);
            var markers = Descendants(AppHarness.Presenter.TryGetTopmostView()).OfType<ModifyMarkerLabel>();
            // name, description, light sensor and motion groups (the advanced group differs from
            // the preset on the simulated LUXeye D: its push button dims)
            Assert.Equal(new[] { false, false, true, false }, markers.Take(4).Select(m => m.IsVisible));

            var level = Run<SwitchOnLevelViewModel>(editor.SetManuallyCommand);
            level.LightLevel = 40;
            level.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(40, Stored(device, 0x04, 0x0A));
            Assert.Same(editor, AppHarness.Top);
        }

        // Job 18 rules: motion detection off also turns the standby level off; the switch-off
        // limit is written as the tolerance.
        [Fact]
        public void CoupledParametersFollowTheirRules()
        {

            var device = (DeviceMock)Devices.DemoController().BleDevice;
            var editor = LocalParameters();

            editor.ActivateStandbyLevel.Value = true;
            AppHarness.Idle();
            Assert.Equal(1, Stored(device, 0x04, 0x03));
            editor.MotionDetectionActive.Value = false;
            AppHarness.Idle();
            Assert.Equal(0, Stored(device, 0x05, 0x01));
            Assert.Equal(0, Stored(device, 0x04, 0x03));

            Assert.Equal(90, editor.SwitchOffLimit);
            editor.SwitchOffLimit = 120;
            AppHarness.Idle();
            Assert.Equal(40, Stored(device, 0x04, 0x0E));
        }

        // Job 18: a cancelled or empty name prompt changes nothing; a new name is written to the
        // device and saved with the profile.
        [Fact]
        public void OnlyAGivenNameRenamesTheConfiguration()
        {
            var device = ConnectOnline("Hall", "Lobby");
            AppHarness.Dialogs.Enqueue(true);
            var editor = LocalParameters();

            editor.EditNameCommand.Execute(null);
            AppHarness.Dialogs.Enqueue("");
            editor.EditNameCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Lobby", editor.CurrentConfigurationName);

            AppHarness.Dialogs.Enqueue("Hall room");
            editor.EditNameCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Hall room", Encoding.UTF8.GetString(device.PropertyStorage[0x0300]).TrimEnd('\0'));
            Assert.Equal("Hall room", Await(Store.LoadAllAsync()).Single().Name);
        }
    
        // Job 19: the basis configurations are the six presets of the type and the own profiles;
        // the chosen one is applied after a confirm and the editor shows it unmodified.
        [Fact]
        public void ApplyingAProfileWritesItToTheDevice()
        {
            var device = (DeviceMock)Devices.DemoController().BleDevice;
            Await(Store.InsertAsync(new Configuration(ProfileType.Toilet, EsmxType.Dali) { Name = "Mine" }).ContinueWith(t => 0));
            var editor = LocalParameters();

            var select = Run<SelectConfigurationViewModel>(editor.SelectBasisConfigurationCommand);
            Assert.Equal(new[] { 6, 1 }, select.ProfileList.Select(g => g.Count));
            AppHarness.Dialogs.Enqueue(true);
            Choose(nameof(ProfileType.Corridors));

            Assert.Same(editor, AppHarness.Top);
            Assert.Single(AppHarness.Dialogs.Shown, d => d.Title == AppResources.ConfirmApplyProfile);
            Assert.Equal(nameof(ProfileType.Corridors), Encoding.UTF8.GetString(device.PropertyStorage[0x0300]).TrimEnd('\0'));
            Assert.Equal(300, Stored(device, 0x05, 0x00, 2));
            Assert.Equal(ProfileType.Corridors.GetLocalizedProfileTypeName(), editor.CurrentConfigurationName);
            Assert.False(editor.IsConfigurationModified);
        }
    
        // Job 20: a preset-named configuration is saved through the save-as page: a new row,
        // its name and description written to the device, the editor unmodified.
        [Fact]
        public void SavingAPresetAsAProfileStoresANewRow()
        {
            var device = (DeviceMock)Devices.DemoController().BleDevice;
            var editor = LocalParameters();

            var saveAs = Run<SaveConfigurationViewModel>(editor.SaveCommand);
            Assert.Equal("", saveAs.Name);
            Assert.Equal("", saveAs.Description);
            saveAs.Name = "Office A";
            saveAs.Description = "Second floor";
            saveAs.SaveCommand.Execute(null);
            AppHarness.Idle();

            Assert.Same(editor, AppHarness.Top);
            var row = Await(Store.LoadAsync("Office A"));
            Assert.Equal("Second floor", row.Description);
            Assert.Equal(80, row.RegulationValue);
            Assert.Equal("Office A", Encoding.UTF8.GetString(device.PropertyStorage[0x0300]).TrimEnd('\0'));
            Assert.Equal("Office A", editor.CurrentConfigurationName);
            Assert.False(editor.CanSave);
        }

        // Job 20 rules: the save-as page refuses an empty name, a preset's name and a profile-type
        // description, and asks before overwriting an existing name.
        [Fact]
        public void TheSaveAsPageRefusesReservedNamesAndAsksBeforeOverwriting()
        {
            Devices.DemoController();
            Await(Store.InsertAsync(new Configuration(ProfileType.Toilet, EsmxType.Dali) { Name = "Mine" }).ContinueWith(t => 0));
            var editor = LocalParameters();
            var saveAs = Run<SaveConfigurationViewModel>(editor.SaveCommand);

            void Save(string name, string description)
            {
                saveAs.Name = name;
                saveAs.Description = description;
                saveAs.SaveCommand.Execute(null);
                AppHarness.Idle();
            }
            Save("", "");
            Save(nameof(ProfileType.SingleOffice), "");
            Save(ProfileType.Stairs.GetLocalizedProfileTypeName(), "");
            Save("Mine", nameof(ProfileType.Toilet));
            Assert.Equal(new[] { AppResources.MandatoryFieldsError, AppResources.NotAllowedConfigurationName, AppResources.NotAllowedConfigurationName, AppResources.NotAllowedConfigurationDescription },
                AppHarness.Dialogs.Shown.Where(d => d.Kind == "Alert").Select(d => d.Message));
            Save("Mine", "Kept");
            Assert.Same(saveAs, AppHarness.Top);
            AppHarness.Dialogs.Enqueue(true);
            Save("Mine", "Kept");

            Assert.Equal(2, AppHarness.Dialogs.Shown.Count(d => d.Title == AppResources.NameAlreadyExists));
            Assert.Same(editor, AppHarness.Top);
            var row = Await(Store.LoadAllAsync()).Single();
            Assert.Equal(("Mine", "Kept", (ushort)80), (row.Name, row.Description, row.RegulationValue));
        }
    
        // Job 21: auto-calibration asks, then starts the device's calibration (the configuration
        // is read again after the device's 7 s).
        [Fact]
        public void AutoCalibrationStartsTheDevicesCalibration()
        {
            var device = (DeviceMock)Devices.DemoController().BleDevice;
            var editor = LocalParameters();
            AppHarness.Dialogs.Enqueue(true);

            editor.AutoCalibrateCommand.Execute(null);
            AppHarness.Idle();

            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.AutoCalibrationTitle);
            Assert.Equal(1, Stored(device, 0x02, 0x02));
            Assert.Equal(AppResources.PleaseWait, AppHarness.Dialogs.LoadingTitle);
        }

        // Job 21: the advanced calibration of a LUXeye D writes the chosen level (at least 10) as
        // regulation value; a negative calculated value on closing leaves it.
        [Fact]
        public void AdvancedCalibrationWritesTheChosenRegulationValue()
        {
            var device = (DeviceMock)Devices.DemoController().BleDevice;
            device.PropertyStorage[0x0708] = BitConverter.GetBytes(-1);
            var editor = LocalParameters();

            var advanced = Run<AdvancedLightCalibrationViewModel>(editor.AdvancedCommand);
            Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            advanced.LightLevel = 4;
            advanced.SaveCommand.Execute(null);
            Devices.Until(() => false, 1);

            Assert.Same(editor, AppHarness.Top);
            Assert.Equal(1, Stored(device, 0x02, 0x02));
            Assert.Equal(10, Stored(device, 0x05, 0x02, 2));
        }

        // Job 21: the advanced calibration of a LUXeye S shows its two limits in percent pickers.
        [Fact]
        public void AdvancedCalibrationOfALuxEyeSShowsItsLimits()
        {
            Devices.DemoController(dali: false);
            var editor = LocalParameters();

            var advanced = Run<AdvancedLightCalibrationLuxEyeSViewModel>(editor.AdvancedCommand);
            var page = AppHarness.Presenter.MvxFormsApp.MainPage.Navigation.ModalStack.Last();
            Assert.Equal(new[] { 100, 125 }, Descendants(page).OfType<PercentPicker>().Select(p => p.Percent));

            advanced.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Same(editor, AppHarness.Top);
        }

        // Job 22: the motion test asks, starts the device's PIR test and shows its dialog until
        // Stop, which stops the test; "stop test mode" sets the switch-off delay back to 900 s.
        [Fact]
        public void MotionTestRunsUntilStopped()
        {
            var device = (DeviceMock)Devices.DemoController().BleDevice;
            var editor = LocalParameters();
            AppHarness.Dialogs.Enqueue(true);

            editor.MotionDetectionTestCommand.Execute(null);
            AppHarness.Idle();
            Assert.Contains(AppHarness.Dialogs.Shown, d => d.Title == AppResources.MotionDetectionTestTitle);
            Assert.Equal(1, Stored(device, 0x02, 0x03));
            Assert.Equal(AppResources.MotionDetectionTestActive, AppHarness.Dialogs.LoadingTitle);
            Assert.False(device.PropertyStorage.ContainsKey(0x0204));

            AppHarness.Dialogs.PressCancel();
            AppHarness.Idle();
            Assert.Equal(1, Stored(device, 0x02, 0x04));
            Assert.False(AppHarness.Dialogs.IsLoading);

            editor.SwitchOffDelayValue.Value = 32767;
            AppHarness.Idle();
            Assert.True(editor.IsTestMode);
            editor.StopTestModeCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(900, Stored(device, 0x05, 0x00, 2));
            Assert.False(editor.IsTestMode);
        }

        // Storage → My configurations, with the given profiles stored, offline.
        private static ManageConfigurationsViewModel MyConfigurations(params string[] names)
        {
            AppHarness.Start();
            Devices.PastGates();
            foreach (var name in names)
                Await(Store.InsertAsync(new Configuration(ProfileType.Corridors, EsmxType.Switch) { Name = name }).ContinueWith(t => 0));
            var storage = Assert.IsType<StorageViewModel>(Devices.Menu(AppResources.Storage));
            return Run<ManageConfigurationsViewModel>(storage.StorageItems.First(i => i.Name == AppResources.MyConfigurations).ClickItemCommand);
        }

        // Job 23: + → type → starting profile → edit → save as: a new row; without a change
        // saving is not offered.
        [Fact]
        public void ANewProfileIsMadeOffline()
        {
            var list = MyConfigurations();

            var type = Run<SelectEsmxTypeViewModel>(list.AddNewConfigurationCommand);
            var start = Run<SelectConfigurationViewModel>(type.SelectLeDDeviceCommand);
            Assert.Equal(new[] { 6 }, start.ProfileList.Select(g => g.Count));
            Choose(nameof(ProfileType.Stairs));
            var editor = Assert.IsType<ConfigurationViewModel>(AppHarness.Top);
            Assert.Equal(ProfileType.Stairs.GetLocalizedProfileTypeName(), editor.CurrentConfigurationName);
            Assert.False(editor.CanSave);
            Assert.False(editor.SaveCommand.CanExecute(null));

            editor.StandByTime.Value = 120;
            Assert.True(editor.IsAdvancedSettingsGroupModified);
            var saveAs = Run<SaveConfigurationViewModel>(editor.SaveCommand);
            saveAs.Name = "Stairs B";
            saveAs.SaveCommand.Execute(null);
            AppHarness.Idle();

            Assert.Same(list, AppHarness.Top);
            var row = Await(Store.LoadAsync("Stairs B"));
            Assert.Equal((EsmxType.Dali, (ushort)50, (ushort)120), (row.Type, row.StandByLevel, row.StandByTime));
            Assert.Equal(new[] { "Stairs B" }, list.Items.Select(i => i.Name));
        }

        // Job 24: the profiles are listed by name and searched; one or the selected ones are
        // deleted from the store.
        [Fact]
        public void MyConfigurationsListsSearchesAndDeletesProfiles()
        {
            var list = MyConfigurations("Stairs B", "Alpha", "Office", "Hall");

            Assert.Equal(new[] { "Alpha", "Hall", "Office", "Stairs B" }, list.Items.Select(i => i.Name));
            list.SearchText = "OFF";
            Assert.Equal(new[] { "Office" }, list.Items.Select(i => i.Name));
            list.SearchText = "";

            list.DeleteItemCommand.Execute(list.Items[0]);
            AppHarness.Idle();
            foreach (var item in list.Items.Skip(1))
            {
                item.SetSelected(true);
                item.SelectItemAction(item);
            }
            Assert.True(list.ShowDeleteToolBarItem);
            list.DeleteSelectedItemsCommand.Execute(null);
            AppHarness.Idle();

            Assert.Equal(new[] { "Hall" }, list.Items.Select(i => i.Name));
            Assert.Equal(new[] { "Hall" }, Await(Store.LoadAllAsync()).Select(c => c.Name));
        }

        // Taps the profile in the list of the select-configuration page shown.
        private static void Choose(string name)
        {
            var page = AppHarness.Presenter.TryGetTopmostView();
            var profiles = ((SelectConfigurationViewModel)page.BindingContext).ProfileList.SelectMany(g => g);
            Descendants(page).OfType<ListView>().Single().SelectedItem = profiles.First(p => p.Configuration.Name == name);
            AppHarness.Idle();
        }

        private static System.Collections.Generic.IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
