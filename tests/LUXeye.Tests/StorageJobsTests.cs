/*
 * Runs the admin app's storage pages end to end through their view models. Each test starts the
 * app through AppHarness, opens a Storage entry, taps commands and list rows, and checks both the
 * page's items and the data stores read back through Mvx. Answers to dialogs are queued before the
 * step that opens them. Each step waits for the app to go idle, or for loading to end, before
 * anything is asserted. The tests on the current commissioning connect a SimulatedRadio device and
 * push property changes from its simulation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.CommissioningFilter;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Xunit;
using R = Syrovio.LUXeye.Core.Resources.AppResources;

namespace LUXeye.Tests
{
    // Storage jobs of the admin app from its start.
    public class StorageJobsTests
    {
        /// <summary>
        /// Labels of the test-data actions; Generate queues each one as the answer to the dialog
        /// opened by the storage page's last entry.
        /// </summary>
        private const string Devices5 = "Generate 5 Devices", Commissionings5 = "Generate 5 Commissioning", Project5 = "Generate Project with 5 Devices";

        // Known devices: sorted, searched, opened read-only with their own commissionings (the
        // history is whole again afterwards), deleted.
        [Fact]
        public void KnownDevicesAreListedSortedSearchedOpenedAndDeleted()
        {
            var storage = Storage(Devices5, Commissionings5);
            var list = Open<DevicesListViewModel>(storage, R.StorageTitleListOfDevices);
            // The list opens newest first, ordered by Date.
            Assert.Equal(list.Items.OrderByDescending(i => i.Date), list.Items);
            // The sort command switches the list to names in ascending order.
            list.ItemsSortingCommand.Execute(null);
            Assert.Equal(list.Items.Select(i => i.Name).OrderBy(n => n), list.Items.Select(i => i.Name));
            var last = list.Items.Last();
            // Upper case, so the check shows the search ignores case: the searched item stays
            // listed and every remaining name contains its name.
            list.SearchText = last.Name.ToUpper();
            Assert.Contains(last, list.Items);
            Assert.All(list.Items, i => Assert.Contains(last.Name, i.Name, StringComparison.OrdinalIgnoreCase));
            // Null clears the search, so the full list is back before an item is looked up by
            // device id.
            list.SearchText = null;

            // The device of the first stored commissioning, so its own list has at least one
            // entry.
            var first = Db(History.LoadAllAsync)[0].DeviceId;
            var info = Tap<DeviceInfoViewModel>(list.Items.Single(i => i.DeviceInfo.Id == first));
            Assert.True(info.IsReadOnly && !info.IsSaveButtonVisible);
            var own = Tap<CommissioningsListViewModel>(info.OpenCommissioningsCommand);
            Assert.False(own.ShowFilterUi);
            // CommissioningsCount is a string, hence ToString; the page lists only this device's
            // commissionings, as many as the store holds for it.
            Assert.Equal(info.CommissioningsCount, own.Items.Count(i => i.Commissioning.DeviceId == first).ToString());
            Assert.Equal(Db(History.LoadAllAsync).Count(c => c.DeviceId == first), own.Items.Count);
            Back(own);
            Back(info);
            var history = Open<CommissioningsListViewModel>(storage, R.StorageTitleCommissioningHistory);
            Assert.Equal(5, history.Items.Count);
            Back(history);
            // Deletes the last row of the name sort; it must leave both the page and the
            // known-device store.
            Do(list.DeleteItemCommand, last);
            Assert.DoesNotContain(last, list.Items);
            Assert.DoesNotContain(Db(KnownDevices.LoadAllAsync), d => d.Id == last.DeviceInfo.Id);
        }

        // Projects: a name is needed; with no position the location message shows; edit; delete frees the devices.
        [Fact]
        public void ProjectIsCreatedEditedAndDeletedWhichFreesItsDevices()
        {
            // Storage holds one generated project with five devices.
            var list = Open<ProjectsListViewModel>(Storage(Project5), R.StorageTitleProjects);
            var project = Tap<ProjectViewModel>(list.AddNewProjectCommand);
            project.Description = "Hall and stairs";
            // Without a name the save stops and only shows the mandatory-name message.
            Do(project.SaveCommand);
            Assert.Equal(R.NameOfProjectIsMandatoryMessage, AppHarness.Dialogs.Shown.Last().Message);
            Assert.Equal(R.NotGpsCoordinates, project.Location);
            // Asking for the position opens the location permission dialog; no answer is queued
            // for it.
            Do(project.UpdateLocationCommand);
            Assert.Equal(R.LocationPermission, AppHarness.Dialogs.Shown.Last().Title);
            project.Name = "Site";
            Do(project.SaveCommand);
            // Single: exactly one project has this name, and it kept the description typed before
            // the failed save.
            var site = Db(Projects.LoadAllAsync).Single(p => p.Name == "Site");
            Assert.Equal("Hall and stairs", site.Description);

            // The saved project reopens from the list; after the save the store holds the new
            // description.
            var edit = Tap<ProjectViewModel>(list.Items.Single(i => i.Name == "Site"));
            edit.Description = "Hall";
            Do(edit.SaveCommand);
            Assert.Equal("Hall", Db(() => Projects.LoadAsync(site.Id)).Description);
            Back(edit);

            // A copy, since each delete changes list.Items.
            foreach (var item in list.Items.ToList())
                Do(list.DeleteItemCommand, item);
            Assert.Empty(list.Items);
            Assert.Empty(Db(Projects.LoadAllAsync));
            // The generated project's five devices outlive it and are linked to no project.
            Assert.Equal(5, Db(KnownDevices.LoadDevicesWithNoProjectAsync).Count);
        }

        // Project devices: only free devices are offered, sorted also while searched, an empty pick
        // changes nothing, a row ticked and unticked stays out; links change on save.
        [Fact]
        public void ProjectDevicesChangeTheirLinksWhenTheProjectIsSaved()
        {
            // One project with five devices plus five free devices; Single works because that is
            // the only project.
            var project = Tap<ProjectViewModel>(Open<ProjectsListViewModel>(Storage(Project5, Devices5), R.StorageTitleProjects).Items.Single());
            var devices = Tap<ProjectDevicesListViewModel>(project.ShowDevicesCommand);
            // The five device ids linked when the page opens.
            var linked = devices.Items.Select(i => i.DeviceInfo.Id).ToList();
            // OK with nothing picked leaves the list at five.
            Do(Tap<SelectDeviceViewModel>(devices.AddDevicesCommand).OkCommand);
            Assert.Equal(5, devices.Items.Count);

            var pick = Tap<SelectDeviceViewModel>(devices.AddDevicesCommand);
            // Only the five free devices are offered, none of the linked ones.
            Assert.Equal(5, pick.Devices.Count);
            Assert.DoesNotContain(pick.Devices, d => linked.Contains(d.DeviceInfo.Id));
            // Sorting while a search is set must still order the names shown.
            pick.SearchText = "device";
            pick.DevicesSorting.Execute(null);
            Assert.Equal(pick.Devices.Select(d => d.Name).OrderBy(n => n), pick.Devices.Select(d => d.Name));
            pick.SearchText = null;
            // The ids are read from the first two rows before those same rows are ticked.
            var added = pick.Devices.Take(2).Select(d => d.DeviceInfo.Id).ToList();
            pick.Devices.Take(2).ToList().ForEach(Select);
            // The third row is tapped twice, which ticks and then unticks it, so only two devices
            // are added.
            TapRow(pick.Devices[2]);
            TapRow(pick.Devices[2]);
            Do(pick.OkCommand);
            Do(devices.DeleteItemCommand, devices.Items.First(i => i.DeviceInfo.Id == linked[0]));
            // Five linked, plus two added, minus one removed, gives six.
            Assert.Equal(6, devices.Items.Count);
            // The store still holds the five old links: the page changes nothing until the project
            // is saved.
            Assert.Equal(5, Linked(project.Project.Id).Length);

            Back(devices);
            // The changed device list makes the project savable.
            Assert.True(project.CanSave);
            Do(project.SaveCommand);
            // Compared sorted, since only the set matters: the first old link is gone and the two
            // picked ids are added.
            Assert.Equal(linked.Skip(1).Concat(added).OrderBy(i => i), Linked(project.Project.Id).OrderBy(i => i));
        }

        // Online, a parameter set, an error and a watched parameter keep the current commissioning; offline archives it.
        [Fact]
        public void CommissioningIsKeptWhileOnlineAndMovesIntoTheHistoryWhenOffline()
        {
            var radio = new SimulatedRadio();
            var device = Connect(radio);
            var sim = SimulatedRadio.Simulation(device);
            // The configuration service of the simulated device, fetched synchronously; its
            // PropertyNotification tells the app that a property changed.
            var notification = ((ConfigurationServiceMock)sim.GetServiceAsync(UuidRegistry.Gatt.Service.Configuration).Result).PropertyNotification;
            void Notify(byte topic, byte property, byte value)
            {
                // The storage key puts the topic in the high byte and the property in the low
                // byte, so 0x07, 0x01 gives 0x0701; the value is four bytes, the given byte first
                // and the rest zero.
                sim.PropertyStorage[topic << 8 | property] = new byte[] { value, 0, 0, 0 };
                // The value is stored before the notification, so the app reads the new value when
                // it reacts.
                notification.Notify(topic, property);
            }

            Notify(0x07, 0x01, 1); // device errors
            // Until waits for the app to record one device error in the current commissioning.
            Assert.True(Devices.Until(() => Current()?.DeviceErrors == 1));
            var saved = Current().LastModified;
            Notify(0x05, 0x01, 0); // not watched
            // Idle lets the app handle the unwatched change before the check that LastModified did
            // not move.
            AppHarness.Idle();
            Assert.Equal(saved, Current().LastModified);
            Notify(0x05, 0x00, 100); // switch-off delay, watched
            // A change to a watched parameter updates the commissioning, so LastModified
            // increases.
            Assert.True(Devices.Until(() => Current().LastModified > saved));

            radio.LoseConnection(device);
            Assert.True(Devices.Until(() => Db(History.CountAllAsync) == 1));
            // Once archived, no current commissioning remains.
            Assert.Null(Current());
            var archived = Db(History.LoadAllAsync).Single();
            // The archive keeps the device id, its DALI type and the one error.
            Assert.Equal((device.Id, EsmxType.Dali, (byte)1), (archived.DeviceId, archived.Configuration.Type, archived.DeviceErrors));
        }

        // A commissioning left by the last run is archived at the next start; its configuration opens read-only.
        [Fact]
        public void LeftoverCommissioningMovesAtTheNextStartAndOpensReadOnly()
        {
            // Leaves a current commissioning behind, then restarts on the same home directory so
            // the stored data carries over.
            Connect(new SimulatedRadio());
            AppHarness.Start(home: Android.StandIn.AndroidHost.HomeDirectory);
            // Archived during the start, before any page is opened.
            Assert.Equal(1, Db(History.CountAllAsync));
            var storage = (StorageViewModel)Devices.Menu(R.Storage);
            Assert.Equal(5, storage.StorageItems.Count);
            var history = Open<CommissioningsListViewModel>(storage, R.StorageTitleCommissioningHistory);
            // A tap on a history item asks which page to open; the queued answer picks the
            // configuration.
            Answer(R.Configuration);
            var configuration = Tap<ConfigurationViewModel>(history.Items.Single());
            // The archived configuration opens for viewing only and cannot be saved.
            Assert.True(configuration.IsReadOnly && !configuration.CanSave);
        }

        // History: a day filter narrows list and count, an item opens its pages (a generated
        // configuration has its device's type), delete, reset.
        [Fact]
        public void CommissioningHistoryIsFilteredOpenedAndDeleted()
        {
            var history = Open<CommissioningsListViewModel>(Storage(Devices5, Commissionings5), R.StorageTitleCommissioningHistory);
            var all = Db(History.LoadAllAsync);
            Assert.Equal(5, history.Items.Count);

            var filter = Filter(history);
            // An unset filter counts all five.
            Assert.Equal("Found 5/5 results", filter.ResultStatus);
            Answer(R.Day);
            Do(filter.SelectPeriodCommand);
            // The fourth commissioning's date becomes the day to filter on, so at least one
            // commissioning matches.
            var day = all[3].LastModified.Date;
            Answer(day);
            Do(filter.SelectFromCommand);
            // Expected ids: commissionings whose LastModified falls on that calendar day, sorted
            // so they compare as a set.
            var onThatDay = all.Where(c => c.LastModified.Date == day).Select(c => c.Id).OrderBy(i => i).ToList();
            Assert.Equal($"Found {onThatDay.Count}/5 results", filter.ResultStatus);
            // Closing the filter page applies the filter to the history list.
            Back(filter);
            Assert.True(history.IsFilterSet);
            Assert.Equal(onThatDay, history.Items.Select(i => i.Commissioning.Id).OrderBy(i => i));

            var item = history.Items[0];
            // Each Answer picks the page that the next tap on the item opens.
            Answer(R.DeviceInfo);
            var info = Tap<DeviceInfoViewModel>(item);
            Assert.True(info.IsReadOnly);
            Assert.Equal(item.Commissioning.DeviceId, info.DeviceInfo.Id);
            Back(info);
            Answer(R.DeviceStatus);
            // Only the type name is compared.
            Assert.Equal("NotificationInfoViewModel", Tap<BaseViewModel>(item).GetType().Name);
            Back(AppHarness.Top);
            Answer(R.Configuration);
            var configuration = Tap<ConfigurationViewModel>(item);
            // IsLuxEyeD is true exactly when the commissioned device is DALI.
            Assert.Equal(item.Commissioning.DeviceInfo.Type == EsmxType.Dali, configuration.IsLuxEyeD);
            Back(configuration);

            // Deleting from the filtered list also removes the item from the store, leaving four
            // of five.
            Do(history.DeleteItemCommand, history.Items[0]);
            Assert.Equal(onThatDay.Count - 1, history.Items.Count);
            Assert.Equal(4, Db(History.CountAllAsync));
            // After the reset all four remaining items show.
            Do(history.ResetFilterCommand);
            Assert.False(history.IsFilterSet);
            Assert.Equal(4, history.Items.Count);
        }

        // The filter's period, device type, devices and projects narrow its count; reset counts all
        // and offers all devices again.
        [Fact]
        public void FilterCriteriaNarrowTheCount()
        {
            // Two generated projects of five devices each, and five commissionings.
            var filter = Filter(Open<CommissioningsListViewModel>(Storage(Project5, Project5, Commissionings5), R.StorageTitleCommissioningHistory));
            var all = Db(History.LoadAllAsync);
            var first = all[0].DeviceId;
            // Maps each device id to its project id, for checking the project criterion.
            var projectOf = Db(KnownDevices.LoadAllAsync).ToDictionary(d => d.Id, d => d.ProjectId);
            // The status must give the number of commissionings that match the rule, out of five.
            void Expect(Func<Commissioning, bool> match) => Assert.Equal($"Found {all.Count(match)}/5 results", filter.ResultStatus);

            // The day 200 days before the latest commissioning's day.
            var end = all.Max(c => c.LastModified).Date.AddDays(-200);
            Answer(R.Period);
            Do(filter.SelectPeriodCommand);
            Answer(end);
            Do(filter.SelectToCommand);
            // The end date covers its whole day: anything before the next midnight matches.
            Expect(c => c.LastModified < end.AddDays(1));
            // ESMDName picks the DALI type; the expected count checks the type alone.
            Answer(R.ESMDName);
            Do(filter.SelectDeviceTypeCommand);
            Expect(c => c.Type == EsmxType.Dali);
            // Opens the device picker and leaves it without OK.
            Back(Tap<SelectDeviceViewModel>(filter.SelectFromDevicesCommand));

            Do(filter.ResetFilterCommand);
            var pick = Tap<SelectDeviceViewModel>(filter.SelectFromDevicesCommand);
            // After a reset the picker offers every device that an empty Filter loads.
            Assert.Equal(Db(() => KnownDevices.LoadFilteredDevicesAsync(new Syrovio.LUXeye.Core.Models.App.Filter())).Count, pick.Devices.Count);
            // Picking a device takes that device's commissionings out of the count.
            Select(pick.Devices.Single(d => d.DeviceInfo.Id == first));
            Do(pick.OkCommand);
            Expect(c => c.DeviceId != first);

            Do(filter.ResetFilterCommand);
            var projects = Tap<SelectProjectViewModel>(filter.SelectProjectsCommand);
            // Picks the first device's project, so only commissionings of devices in other
            // projects stay counted.
            Select(projects.Projects.Single(p => p.Project.Id == projectOf[first]));
            Do(projects.OkCommand);
            Expect(c => projectOf[c.DeviceId] != projectOf[first]);
            Do(filter.ResetFilterCommand);
            Expect(c => true);
        }

        // Test data (test user only) fills the stores; the wipe empties them.
        [Fact]
        public void TestDataFillsTheStoresAndTheWipeEmptiesThem()
        {
            var storage = Storage(Commissionings5);
            // With no devices, commissionings cannot be generated, and a message says so.
            Assert.Equal("Add some devices before", AppHarness.Dialogs.Shown.Last().Message);
            Generate(storage, Devices5, "Generate 5 Configurations", Commissionings5, Project5);
            var counts = Counts();
            // Ten known devices, because the generated project brings five devices of its own
            // besides the five generated ones.
            Assert.Equal(new[] { 10, 5, 1 }, new[] { counts[0], counts[2], counts[3] });
            Assert.InRange(counts[1], 1, 5); // generated names may repeat
            Assert.Equal(5, Linked(Db(Projects.LoadAllAsync)[0].Id).Length);

            Generate(storage, "Delete all Data");
            // Delete all Data empties all four stores.
            Assert.Equal(new[] { 0, 0, 0, 0 }, Counts());
        }

        private static StorageViewModel Storage(params string[] testData)
        {
            AppHarness.Start();
            // Gates.Pass runs before the storage page opens; Generate relies on that page's last
            // entry for test data.
            Gates.Pass("Test Syrovio", "Syrovio");
            var storage = (StorageViewModel)Devices.Menu(R.Storage);
            Generate(storage, testData);
            return storage;
        }

        // The storage page's test-data entry.
        private static void Generate(StorageViewModel storage, params string[] actions)
        {
            foreach (var action in actions)
            {
                // Queued first, so the dialog opened by the click finds its answer.
                Answer(action);
                Do(storage.StorageItems.Last().ClickItemCommand);
                // Waits for loading to end so the generated actions do not overlap.
                Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            }
        }

        // Online with "Hall" (DALI), a parameter set through Local parameters.
        private static IDevice Connect(SimulatedRadio radio)
        {
            // Goes online through this radio; the device id is kept to find the same wrapper
            // later.
            var id = Devices.OnlineController(radio).Id;
            var local = (CurrentConfigurationViewModel)Devices.Menu(R.LocalParameters);
            // Waits for the parameters to load before changing one.
            Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            // Flipping the value counts as setting a parameter, whatever the value was.
            local.LightRegulationAutoSwitchOn.Value = !local.LightRegulationAutoSwitchOn.Value;
            // Setting the parameter is what creates the current commissioning.
            Assert.True(Devices.Until(() => Current() != null));
            // The cached wrapper the app already holds, so LoseConnection names the device the app
            // knows.
            return radio.DiscoveredDevices.Single(d => d.Id == id);
        }

        /// <summary>
        /// SingleOrDefault: null when no current commissioning exists, and it throws if there is
        /// more than one.
        /// </summary>
        private static Commissioning Current() => Db(Mvx.Resolve<ICurrentCommissioningDataStore>().LoadAllAsync).SingleOrDefault();

        /// <summary>
        /// Entries are found by their displayed name.
        /// </summary>
        private static T Open<T>(StorageViewModel storage, string entry) where T : BaseViewModel => Tap<T>(storage.StorageItems.Single(i => i.Name == entry));

        private static T Tap<T>(ListItemViewModel item) where T : BaseViewModel => Tap<T>(item.ClickItemCommand);

        /// <summary>
        /// Returns whatever page is on top once loading ends, cast to T, so a different page throws
        /// InvalidCastException.
        /// </summary>
        private static T Tap<T>(ICommand command) where T : BaseViewModel
        {
            Do(command);
            Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            return (T)AppHarness.Top;
        }

        // A tap on the icon of the item's row in the list of the page on top.
        private static void Select(ListItemViewModel item)
        {
            // The cell is found by its BindingContext; the first Image in the row carries the tap
            // gesture whose command ticks the item.
            var row = (Grid)List().TemplatedItems.Cast<ViewCell>().Single(c => c.BindingContext == item).View;
            ((TapGestureRecognizer)row.Children.OfType<Image>().First().GestureRecognizers[0]).Command.Execute(null);
        }

        // A tap on the item's row itself.
        private static void TapRow(ListItemViewModel item) => List().NotifyRowTapped(List().ItemsSource.Cast<object>().ToList().IndexOf(item));

        /// <summary>
        /// The topmost page must be a ContentPage whose Grid holds exactly one ListView.
        /// </summary>
        private static ListView List() => ((Grid)((ContentPage)AppHarness.Presenter.TryGetTopmostView()).Content).Children.OfType<ListView>().Single();

        private static CommissioningFilterViewModel Filter(CommissioningsListViewModel history) => Tap<CommissioningFilterViewModel>(history.OpenFilterCommand);

        /// <summary>
        /// Queued answers are taken by the following dialogs in order.
        /// </summary>
        private static void Answer(object answer) => AppHarness.Dialogs.Enqueue(answer);

        /// <summary>
        /// Idle after Execute, so the work the command started has run before the test reads any
        /// state.
        /// </summary>
        private static void Do(ICommand command, object parameter = null)
        {
            command.Execute(parameter);
            AppHarness.Idle();
        }

        private static void Back(BaseViewModel page)
        {
            // Closing the page, then Idle, lets navigation finish before the next step.
            page.Close();
            AppHarness.Idle();
        }

        /// <summary>
        /// Ids of the devices the stored project links.
        /// </summary>
        private static Guid[] Linked(int project) => Db(() => Projects.LoadWithDevicesAsync(project)).Devices.Select(d => d.Id).ToArray();

        private static IKnownDeviceDataStore KnownDevices => Mvx.Resolve<IKnownDeviceDataStore>();

        private static IProjectDataStore Projects => Mvx.Resolve<IProjectDataStore>();

        private static ICommissioningDataStore History => Mvx.Resolve<ICommissioningDataStore>();

        /// <summary>
        /// Order: known devices, configurations, commissionings, projects.
        /// </summary>
        private static int[] Counts() => new[] { Db(KnownDevices.CountAllAsync), Db(Mvx.Resolve<IConfigurationDataStore>().CountAllAsync), Db(History.CountAllAsync), Db(Projects.CountAllAsync) };

        // Off the main thread, whose loop does not run while a test waits.
        private static T Db<T>(Func<Task<T>> call) => Task.Run(call).Result;
    }
}
