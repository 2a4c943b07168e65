using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.CommissioningFilter;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    // Storage jobs of the admin app, from its start: known devices, projects, commissionings, test data.
    public class StorageJobsTests
    {
        private const string Devices5 = "Generate 5 Devices", Commissionings5 = "Generate 5 Commissioning", Project5 = "Generate Project with 5 Devices";

        // Known devices: listed newest first, sorted by name, searched, opened read-only, deleted.
        [Fact]
        public void KnownDevicesAreListedSortedSearchedOpenedAndDeleted()
        {
            var storage = Storage();
            Generate(storage, Devices5);
            var list = Open<DevicesListViewModel>(storage, AppResources.StorageTitleListOfDevices);
            Assert.Equal(list.Items.OrderByDescending(i => i.Date), list.Items);
            list.ItemsSortingCommand.Execute(null);
            Assert.Equal(list.Items.Select(i => i.Name).OrderBy(n => n), list.Items.Select(i => i.Name));

            var last = list.Items.Last();
            list.SearchText = last.Name.ToUpper();
            Assert.Contains(last, list.Items);
            Assert.All(list.Items, i => Assert.Contains(last.Name, i.Name, StringComparison.OrdinalIgnoreCase));
            list.SearchText = "no such device";
            Assert.Equal(AppResources.NoDevicesAvailableForThisFilter, list.NoItemsAvailableText);
            list.SearchText = null;

            var info = Tap<DeviceInfoViewModel>(last);
            Assert.True(info.IsReadOnly);
            Assert.False(info.IsSaveButtonVisible);
            Assert.Equal((last.Name, "0"), (info.Name, info.CommissioningsCount));
            info.Close();
            AppHarness.Idle();

            list.DeleteItemCommand.Execute(last);
            AppHarness.Idle();
            Assert.DoesNotContain(last, list.Items);
            Assert.DoesNotContain(Db(Mvx.Resolve<IKnownDeviceDataStore>().LoadAllAsync), d => d.Id == last.DeviceInfo.Id);
        }

        // Projects: + creates one (a name is needed; with no position the location message shows and it still saves), edit, delete.
        [Fact]
        public void ProjectIsCreatedEditedAndDeletedWhichFreesItsDevices()
        {
            var storage = Storage();
            Generate(storage, Project5);
            var list = Open<ProjectsListViewModel>(storage, AppResources.StorageTitleProjects);
            list.AddNewProjectCommand.Execute(null);
            AppHarness.Idle();
            var project = (ProjectViewModel)AppHarness.Top;
            project.Description = "Hall and stairs";
            project.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.NameOfProjectIsMandatoryMessage, AppHarness.Dialogs.Shown.Last().Message);
            project.UpdateLocationCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(AppResources.LocationPermission, AppHarness.Dialogs.Shown.Last().Title);
            project.Name = "Site";
            project.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Same(list, AppHarness.Top);
            var site = Db(Projects.LoadAllAsync).Single(p => p.Name == "Site");
            Assert.Equal("Hall and stairs", site.Description);

            var edit = Tap<ProjectViewModel>(list.Items.Single(i => i.Name == "Site"));
            edit.Description = "Hall";
            edit.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Hall", Db(() => Projects.LoadAsync(site.Id)).Description);
            edit.Close();
            AppHarness.Idle();

            foreach (var item in list.Items.ToList())
                list.DeleteItemCommand.Execute(item);
            AppHarness.Idle();
            Assert.Empty(list.Items);
            Assert.Empty(Db(Projects.LoadAllAsync));
            Assert.Equal(5, Db(Mvx.Resolve<IKnownDeviceDataStore>().LoadDevicesWithNoProjectAsync).Count);
        }

        // Project devices: only devices in no project are offered; adding and removing change the links when the project is saved.
        [Fact]
        public void ProjectDevicesChangeTheirLinksWhenTheProjectIsSaved()
        {
            var storage = Storage();
            Generate(storage, Project5, Devices5);
            var project = Tap<ProjectViewModel>(Open<ProjectsListViewModel>(storage, AppResources.StorageTitleProjects).Items.Single());
            project.ShowDevicesCommand.Execute(null);
            AppHarness.Idle();
            var devices = (ProjectDevicesListViewModel)AppHarness.Top;
            var linked = devices.Items.Select(i => i.DeviceInfo.Id).ToList();

            devices.AddDevicesCommand.Execute(null);
            AppHarness.Idle();
            ((SelectDeviceViewModel)AppHarness.Top).OkCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(5, devices.Items.Count);

            devices.AddDevicesCommand.Execute(null);
            AppHarness.Idle();
            var pick = (SelectDeviceViewModel)AppHarness.Top;
            Assert.Equal(5, pick.Devices.Count);
            Assert.DoesNotContain(pick.Devices, d => linked.Contains(d.DeviceInfo.Id));
            var added = pick.Devices.Take(2).ToList();
            added.ForEach(Select);
            pick.OkCommand.Execute(null);
            AppHarness.Idle();
            devices.DeleteItemCommand.Execute(devices.Items.First(i => i.DeviceInfo.Id == linked[0]));
            AppHarness.Idle();
            Assert.Equal(6, devices.Items.Count);
            Assert.Equal(5, Db(() => Projects.LoadWithDevicesAsync(project.Project.Id)).Devices.Count);

            devices.Close();
            AppHarness.Idle();
            Assert.True(project.CanSave);
            project.SaveCommand.Execute(null);
            AppHarness.Idle();
            var saved = Db(() => Projects.LoadWithDevicesAsync(project.Project.Id)).Devices.Select(d => d.Id).OrderBy(i => i);
            Assert.Equal(linked.Skip(1).Concat(added.Select(a => a.DeviceInfo.Id)).OrderBy(i => i), saved);
        }

        // Test data: for the test user the storage page fills devices, configurations, commissionings and a project; the wipe empties them.
        [Fact]
        public void TestDataFillsTheStoresAndTheWipeEmptiesThem()
        {
            var storage = Storage();
            Generate(storage, Commissionings5);
            Assert.Equal("Add some devices before", AppHarness.Dialogs.Shown.Last().Message);
            Generate(storage, Devices5, "Generate 5 Configurations", Commissionings5, Project5);
            var counts = Counts();
            Assert.Equal(new[] { 10, 5, 1 }, new[] { counts[0], counts[2], counts[3] });
            Assert.InRange(counts[1], 1, 5); // a generated name may repeat, which the unique names refuse
            Assert.Equal(5, Db(() => Projects.LoadWithDevicesAsync(Db(Projects.LoadAllAsync)[0].Id)).Devices.Count);
            Assert.Equal(Project5, AppHarness.Dialogs.Shown.Last().Message);

            Generate(storage, "Delete all Data");
            Assert.Equal(new[] { 0, 0, 0, 0 }, Counts());
        }

        [Fact]
        public void OnlyTheTestUserGetsTheTestDataEntry()
        {
            var storage = Storage("Ada Lovelace");
            Assert.Equal(5, storage.StorageItems.Count);
            Assert.DoesNotContain(storage.StorageItems, i => i.Name == AppResources.GenerateDatabaseForTesting);
        }

        // Commissioning history: lists the records, a day filter narrows list and counts, an item opens device info and status, delete removes it.
        [Fact]
        public void CommissioningHistoryIsFilteredOpenedAndDeleted()
        {
            var storage = Storage();
            Generate(storage, Devices5, Commissionings5, Commissionings5);
            var all = Db(History.LoadAllAsync);
            var history = Open<CommissioningsListViewModel>(storage, AppResources.StorageTitleCommissioningHistory);
            Assert.Equal(all.Select(c => c.LastModified).OrderByDescending(d => d), history.Items.Select(i => i.Date));

            var filter = Filter(history);
            Assert.Equal("Found 10/10 results", filter.ResultStatus);
            AppHarness.Dialogs.Enqueue(AppResources.Day);
            filter.SelectPeriodCommand.Execute(null);
            var day = all[3].LastModified.Date;
            AppHarness.Dialogs.Enqueue(day);
            filter.SelectFromCommand.Execute(null);
            AppHarness.Idle();
            var onThatDay = all.Where(c => c.LastModified.Date == day).ToList();
            Assert.Equal($"Found {onThatDay.Count}/10 results", filter.ResultStatus);
            filter.Close();
            AppHarness.Idle();
            Assert.True(history.IsFilterSet);
            Assert.Equal(onThatDay.Select(c => c.Id).OrderBy(i => i), history.Items.Select(i => i.Commissioning.Id).OrderBy(i => i));

            var item = history.Items[0];
            AppHarness.Dialogs.Enqueue(AppResources.DeviceInfo);
            var info = Tap<DeviceInfoViewModel>(item);
            Assert.True(info.IsReadOnly);
            Assert.Equal(item.Commissioning.DeviceInfo.Id, info.DeviceInfo.Id);
            info.Close();
            AppHarness.Idle();
            AppHarness.Dialogs.Enqueue(AppResources.DeviceStatus);
            Assert.Equal("NotificationInfoViewModel", Tap<BaseViewModel>(item).GetType().Name);
            AppHarness.Top.Close();
            AppHarness.Idle();

            history.DeleteItemCommand.Execute(history.Items[0]);
            AppHarness.Idle();
            Assert.Equal(onThatDay.Count - 1, history.Items.Count);
            Assert.Equal(9, Db(History.CountAllAsync));
            history.ResetFilterCommand.Execute(null);
            AppHarness.Idle();
            Assert.False(history.IsFilterSet);
            Assert.Equal(9, history.Items.Count);
        }

        // The filter's period, device type, devices and projects narrow its count; reset counts all again; a device's info page shows only its commissionings.
        [Fact]
        public void FilterCriteriaNarrowTheCountAndADevicesInfoShowsOnlyItsCommissionings()
        {
            var storage = Storage();
            Generate(storage, Project5, Project5, Commissionings5, Commissionings5);
            var all = Db(History.LoadAllAsync);
            var projectOf = Db(Mvx.Resolve<IKnownDeviceDataStore>().LoadAllAsync).ToDictionary(d => d.Id, d => d.ProjectId);
            var history = Open<CommissioningsListViewModel>(storage, AppResources.StorageTitleCommissioningHistory);
            var filter = Filter(history);
            void Expect(Func<Commissioning, bool> match) => Assert.Equal($"Found {all.Count(match)}/10 results", filter.ResultStatus);

            var last = all.Max(c => c.LastModified).Date;
            AppHarness.Dialogs.Enqueue(AppResources.Period);
            filter.SelectPeriodCommand.Execute(null);
            AppHarness.Dialogs.Enqueue(last.AddDays(-200));
            filter.SelectToCommand.Execute(null);
            AppHarness.Idle();
            Expect(c => c.LastModified < last.AddDays(-199));

            AppHarness.Dialogs.Enqueue(AppResources.ESMDName);
            filter.SelectDeviceTypeCommand.Execute(null);
            AppHarness.Idle();
            Expect(c => c.Type == EsmxType.Dali);

            filter.ResetFilterCommand.Execute(null);
            filter.SelectFromDevicesCommand.Execute(null);
            AppHarness.Idle();
            var pick = (SelectDeviceViewModel)AppHarness.Top;
            Select(pick.Devices.Single(d => d.DeviceInfo.Id == all[0].DeviceId));
            pick.OkCommand.Execute(null);
            AppHarness.Idle();
            Expect(c => c.DeviceId != all[0].DeviceId);

            filter.ResetFilterCommand.Execute(null);
            filter.SelectProjectsCommand.Execute(null);
            AppHarness.Idle();
            var projects = (SelectProjectViewModel)AppHarness.Top;
            var dropped = projects.Projects.Single(p => p.Project.Id == projectOf[all[0].DeviceId]);
            Select(dropped);
            projects.OkCommand.Execute(null);
            AppHarness.Idle();
            Expect(c => projectOf[c.DeviceId] != dropped.Project.Id);
            filter.ResetFilterCommand.Execute(null);
            AppHarness.Idle();
            Expect(c => true);
            filter.Close();
            AppHarness.Idle();
            history.Close();
            AppHarness.Idle();

            var device = Open<DevicesListViewModel>(storage, AppResources.StorageTitleListOfDevices).Items.Single(i => i.DeviceInfo.Id == all[0].DeviceId);
            var info = Tap<DeviceInfoViewModel>(device);
            Assert.Equal(all.Count(c => c.DeviceId == all[0].DeviceId).ToString(), info.CommissioningsCount);
            info.OpenCommissioningsCommand.Execute(null);
            AppHarness.Idle();
            var own = (CommissioningsListViewModel)AppHarness.Top;
            Assert.False(own.ShowFilterUi);
            Assert.Equal(info.CommissioningsCount, own.Items.Count.ToString());
            Assert.All(own.Items, i => Assert.Equal(all[0].DeviceId, i.Commissioning.DeviceId));
        }

        private static StorageViewModel Storage(string user = "Test Syrovio")
        {
            AppHarness.Start();
            Gates.Pass(user, "Syrovio");
            return (StorageViewModel)Devices.Menu(AppResources.Storage);
        }

        // The storage page's test-data entry (test user only).
        private static void Generate(StorageViewModel storage, params string[] actions)
        {
            foreach (var action in actions)
            {
                AppHarness.Dialogs.Enqueue(action);
                storage.StorageItems.Last().ClickItemCommand.Execute(null);
                AppHarness.Idle();
                Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            }
        }

        private static T Open<T>(StorageViewModel storage, string entry) where T : BaseViewModel
        {
            return Tap<T>(storage.StorageItems.Single(i => i.Name == entry));
        }

        private static T Tap<T>(ListItemViewModel item) where T : BaseViewModel
        {
            item.ClickItemCommand.Execute(null);
            AppHarness.Idle();
            Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            return (T)AppHarness.Top;
        }

        // A tap on the icon of the item's row in the list of the page on top.
        private static void Select(ListItemViewModel item)
        {
            var list = ((Grid)((ContentPage)AppHarness.Presenter.TryGetTopmostView()).Content).Children.OfType<ListView>().Single();
            var row = (Grid)list.TemplatedItems.Cast<ViewCell>().Single(c => c.BindingContext == item).View;
            ((TapGestureRecognizer)row.Children.OfType<Image>().First().GestureRecognizers[0]).Command.Execute(null);
        }

        private static CommissioningFilterViewModel Filter(CommissioningsListViewModel history)
        {
            history.OpenFilterCommand.Execute(null);
            AppHarness.Idle();
            return (CommissioningFilterViewModel)AppHarness.Top;
        }

        private static IProjectDataStore Projects => Mvx.Resolve<IProjectDataStore>();

        private static ICommissioningDataStore History => Mvx.Resolve<ICommissioningDataStore>();

        private static int[] Counts() => new[]
        {
            Db(Mvx.Resolve<IKnownDeviceDataStore>().CountAllAsync), Db(Mvx.Resolve<IConfigurationDataStore>().CountAllAsync),
            Db(Mvx.Resolve<ICommissioningDataStore>().CountAllAsync), Db(Projects.CountAllAsync)
        };

        // Store calls run off the main thread, whose loop does not run while a test waits.
        private static T Db<T>(Func<Task<T>> call) => Task.Run(call).Result;
    }
}
