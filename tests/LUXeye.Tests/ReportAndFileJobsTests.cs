using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.StandIn;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;
using Xunit;

namespace LUXeye.Tests
{
    // Storage jobs that end in a file: reports, shared profiles and controllers, the backup, and
    // the import of a file the app is started with.
    public class ReportAndFileJobsTests
    {
        // Job 32: the chosen commissionings, with the chosen parts, go out as an HTML page.
        [Fact]
        public void CommissioningReportHasTheChosenCommissioningsAndParts()
        {
            var storage = StartAsTestUser();
            Generate(storage, "Generate 5 Devices", "Generate 5 Commissioning");
            var report = Open<CommissioningsReportViewModel>(Open<ReportsViewModel>(storage.StorageItems[4]).ReportItems[1]);
            Assert.False(report.CanSend);

            report.SelectFromSourceCommand.Execute(null);
            AppHarness.Idle();
            var picker = (SelectCommissioningsViewModel)AppHarness.Top;
            var chosen = picker.Items.Take(2).ToList();
            chosen.ForEach(Select);
            picker.OkCommand.Execute(null);
            AppHarness.Idle();
            Assert.True(report.CanSend);
            report.IsAdminPasswordIncluded = false;
            report.SendReportCommand.Execute(null);
            AppHarness.Idle();

            var html = File.ReadAllText(Assert.Single(SharedFiles("CommissioningReport-")));
            var ids = Regex.Matches(html, AppResources.Commissioning + @" (\d+)").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Equal(chosen.Select(c => c.Commissioning.Id).OrderBy(i => i), ids.OrderBy(i => i));
            Assert.Contains(chosen[0].Commissioning.Configuration.Name, html);
            Assert.DoesNotContain(chosen[0].Commissioning.DeviceInfo.AdminPassword, html);
        }

        // Job 33: the devices chosen in the list of devices, each with the state its last
        // commissioning recorded.
        [Fact]
        public void DeviceStatusReportShowsTheLastStateOfTheChosenDevices()
        {
            var storage = StartAsTestUser();
            var hall = new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", Type = EsmxType.Dali, LastAccess = DateTime.Now };
            var stairs = new DeviceInfo { Id = Guid.NewGuid(), Name = "Stairs", Type = EsmxType.Switch, LastAccess = DateTime.Now };
            Run(Mvx.Resolve<IKnownDeviceDataStore>().SaveOrUpdateAsync(hall));
            Run(Mvx.Resolve<IKnownDeviceDataStore>().SaveOrUpdateAsync(stairs));
            Run(Mvx.Resolve<ICommissioningDataStore>().InsertAsync(new Commissioning(hall, new Configuration { Name = "Hall profile" })
                { DeviceErrors = 1 << 2, PresentationMode = true, LastModified = DateTime.Now }));

            var devices = Open<DevicesListViewModel>(storage.StorageItems[0]);
            Select(devices.Items.Single(d => d.Name == "Hall"));
            devices.DeviceReportCommand.Execute(null);
            AppHarness.Idle();
            var report = (DeviceStatusReportViewModel)AppHarness.Top;
            Assert.True(report.CanSend);
            report.SendReportCommand.Execute(null);
            AppHarness.Idle();

            var html = File.ReadAllText(Assert.Single(SharedFiles("DeviceStatusReport-")));
            Assert.Contains("Hall profile", html);
            Assert.Contains(AppResources.NotificationPresentationModeMessage, html);
            Assert.DoesNotContain("Stairs", html);
        }

        // Job 34: a project's devices with the admin passwords only, as included.
        [Fact]
        public void PasswordReportOfAProjectHasOnlyTheIncludedPasswords()
        {
            var storage = StartAsTestUser();
            Generate(storage, "Generate Project with 5 Devices");
            var report = Open<PasswordsReportViewModel>(Open<ReportsViewModel>(storage.StorageItems[4]).ReportItems[0]);
            AppHarness.Dialogs.Enqueue(AppResources.Project);
            report.SelectSourceTypeCommand.Execute(null);
            AppHarness.Idle();
            ((SelectProjectViewModel)AppHarness.Top).OkCommand.Execute(null);
            AppHarness.Idle();
            report.IsUserPasswordIncluded = false;
            report.IsAdminPasswordIncluded = true;
            report.SendReportCommand.Execute(null);
            AppHarness.Idle();

            var html = File.ReadAllText(Assert.Single(SharedFiles("PasswordReport-")));
            var devices = Run(Mvx.Resolve<IKnownDeviceDataStore>().LoadAllAsync());
            Assert.Equal(5, devices.Count);
            Assert.All(devices, d => Assert.Contains(d.AdminPassword, html));
            Assert.DoesNotContain(AppResources.UserPassword, html);
        }

        // Job 25: selected profiles and devices become files handed to the share intent; devices
        // of the same name get numbered files, and an empty selection shares nothing.
        [Fact]
        public void SelectedProfilesAndDevicesAreSharedAsFiles()
        {
            var storage = StartAsTestUser();
            Generate(storage, "Generate 5 Configurations");
            var profiles = Open<ManageConfigurationsViewModel>(storage.StorageItems[1]);
            profiles.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            Assert.Empty(SharedFiles());
            var chosen = profiles.Items.First();
            Select(chosen);
            profiles.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            var profile = Assert.Single(SharedFiles());
            Assert.EndsWith(".luxeyeconfig", profile);
            Assert.Contains(chosen.Configuration.Name, File.ReadAllText(profile));

            foreach (var name in new[] { "Hall", "Hall" })
                Run(Mvx.Resolve<IKnownDeviceDataStore>().SaveOrUpdateAsync(new DeviceInfo { Id = Guid.NewGuid(), Name = name, SerialNumber = Guid.NewGuid().ToString(), LastAccess = DateTime.Now }));
            var devices = Open<DevicesListViewModel>(storage.StorageItems[0]);
            devices.Items.ToList().ForEach(Select);
            devices.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal(new[] { "Hall(1).luxeyecontroller", "Hall.luxeyecontroller" }, SharedFiles().Select(Path.GetFileName).OrderByDescending(f => f.Length));
            Assert.All(SharedFiles(), f => Assert.True(File.Exists(f)));
        }

        // Job 35: the backup is the SHA-1 of the database and the database, encrypted with the
        // password.
        [Fact]
        public void BackupIsTheHashedDatabaseEncryptedWithThePassword()
        {
            var backup = OpenBackUp();
            backup.FileName = "site";
            backup.IsEncryptActive = true;
            backup.Password = "secret";
            backup.StartBackUpCommand.Execute(null);
            AppHarness.Idle();

            var file = Assert.Single(SharedFiles());
            Assert.Equal("site.luxeyedb", Path.GetFileName(file));
            var crypto = Mvx.Resolve<ICryptographyService>();
            var content = crypto.Decrypt(File.ReadAllBytes(file), "secret");
            Assert.Equal(crypto.ComputeSha1(content.Skip(20).ToArray()), content.Take(20));
            Assert.Equal(File.ReadAllBytes(Mvx.Resolve<IConnectionProvider>().DbPath), content.Skip(20));
        }

        // Without a file name, or with encryption on and no password, nothing is backed up.
        [Fact]
        public void BackupNeedsAFileNameAndAPasswordWhenEncrypting()
        {
            var backup = OpenBackUp();
            backup.FileName = "";
            backup.StartBackUpCommand.Execute(null);
            backup.FileName = "site";
            backup.IsEncryptActive = true;
            backup.StartBackUpCommand.Execute(null);
            AppHarness.Idle();

            Assert.Empty(SharedFiles());
        }

        private static BackUpViewModel OpenBackUp()
        {
            StartAsTestUser().StartBackUpCommand.Execute(null);
            AppHarness.Idle();
            return (BackUpViewModel)AppHarness.Top;
        }

        private static StorageViewModel StartAsTestUser()
        {
            AppHarness.Start();
            ((AgreementViewModel)AppHarness.Top).IAcceptCommand.Execute(null);
            AppHarness.Idle();
            var user = (UserDetailsViewModel)AppHarness.Top;
            user.Name = "Test Syrovio";
            user.Company = "Syrovio";
            user.SaveCommand.Execute(null);
            AppHarness.Idle();
            var menu = (MasterDetailViewModel)AppHarness.Presenter.RootMasterDetailPage.BindingContext;
            menu.MenuItems.Single(m => m.Title == AppResources.Storage).ActionCommand.Execute(null);
            AppHarness.Idle();
            return (StorageViewModel)AppHarness.Top;
        }

        // The test-data entry of the storage page (test user only).
        private static void Generate(StorageViewModel storage, params string[] actions)
        {
            foreach (var action in actions)
            {
                AppHarness.Dialogs.Enqueue(action);
                storage.StorageItems.Last().ClickItemCommand.Execute(null);
                AppHarness.Idle();
            }
        }

        private static T Open<T>(ListItemViewModel item) where T : BaseViewModel
        {
            item.ClickItemCommand.Execute(null);
            AppHarness.Idle();
            return (T)AppHarness.Top;
        }

        // What the row's selection mark does.
        private static void Select(ListItemViewModel item)
        {
            item.SetSelected(true);
            item.SelectItemAction(item);
        }

        // Store calls come back on the main thread: run it until they are done.
        private static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            return task.Result;
        }

        private static void Run(Task task)
        {
            AppHarness.Idle();
            task.Wait();
        }

        // The files the last share intent hands over: its content Uris, in the shared folder.
        private static string[] SharedFiles(string prefix = "")
        {
            var intent = AndroidHost.Shown.LastOrDefault(s => s.StartsWith("intent: " + "android.intent.action.CHOOSER"));
            if (intent == null)
                return new string[0];
            var folder = Path.Combine(AndroidHost.Application.FilesDir.Path, "share");
            return Regex.Matches(intent, @"content://\S+/share/([^\s\]]+)")
                .Select(m => Path.Combine(folder, Uri.UnescapeDataString(m.Groups[1].Value)))
                .Where(f => Path.GetFileName(f).StartsWith(prefix)).ToArray();
        }
    }
}
