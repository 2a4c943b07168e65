/*
 * Runs the app through the harness to build reports, shared files and backups, then reads what was
 * handed to the last Android share chooser. SharedFiles pulls the content Uris out of that intent
 * and maps them to files in the app's share folder. Other tests start the app with a file, or hand
 * one over while it runs. They check the save-as, the overwrite confirmation, or the alert,
 * snackbar or silence that comes instead. StartAsTestUser passes the first-start gates as a test
 * user and opens Storage. Store calls are waited on through Run, which lets the main loop work
 * first.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;
using MvvmCross.Platform;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    // Jobs ending in a file handed to the share intent, and the import of a file at start.
    public class ReportAndFileJobsTests
    {
        // The chosen commissionings, with the chosen parts; nothing chosen, no sending.
        [Fact]
        public void CommissioningReportHasTheChosenCommissioningsAndParts()
        {
            // StorageItems[4] opens Reports, whose ReportItems[1] is the commissioning report; the
            // indexes follow the order in which the pages list their items.
            var storage = StartAsTestUser();
            // Two generator actions, each picked through its own queued dialog answer.
            Generate(storage, "Generate 5 Devices", "Generate 5 Commissioning");
            var report = Open<CommissioningsReportViewModel>(Open<ReportsViewModel>(storage.StorageItems[4]).ReportItems[1]);
            // Nothing is chosen yet, so sending is off.
            Assert.False(report.CanSend);
            report.SelectFromSourceCommand.Execute(null);
            AppHarness.Idle();
            var picker = (SelectCommissioningsViewModel)AppHarness.Top;
            // The first two rows, each tapped through its row icon by Select.
            var chosen = picker.Items.Take(2).ToList();
            chosen.ForEach(Select);
            picker.OkCommand.Execute(null);
            AppHarness.Idle();
            // OK on the picker returns to the same report instance.
            Assert.Same(report, AppHarness.Top);
            Assert.True(report.CanSend);
            // Switched off, so the check at the end can look for the admin password's absence.
            report.IsAdminPasswordIncluded = false;
            report.SendReportCommand.Execute(null);
            AppHarness.Idle();

            var html = File.ReadAllText(Assert.Single(SharedFiles("CommissioningReport-")));
            // Takes the number after each "Commissioning" label in the HTML; both sides are sorted
            // before comparing, so chosen ids 3 and 1 match a report listing 1 then 3.
            var ids = Regex.Matches(html, AppResources.Commissioning + @" (\d+)").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Equal(chosen.Select(c => c.Commissioning.Id).OrderBy(i => i), ids.OrderBy(i => i));
            Assert.Contains(chosen[0].Commissioning.Configuration.Name, html);
            Assert.DoesNotContain(chosen[0].Commissioning.DeviceInfo.AdminPassword, html);
        }

        // Devices chosen in the list of devices, with what their last commissioning recorded.
        [Fact]
        public void DeviceStatusReportShowsTheLastStateOfTheChosenDevices()
        {
            var storage = StartAsTestUser();
            var hall = Save(new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall" });
            Save(new DeviceInfo { Id = Guid.NewGuid(), Name = "Stairs" });
            // Two commissionings of Hall a day apart; only the newer one, with presentation mode
            // on, is expected in the report.
            Run(Mvx.Resolve<ICommissioningDataStore>().InsertAsync(new Commissioning(hall, new Configuration { Name = "Former" }) { LastModified = DateTime.Now.AddDays(-1) }));
            Run(Mvx.Resolve<ICommissioningDataStore>().InsertAsync(new Commissioning(hall, new Configuration { Name = "Hall profile" }) { PresentationMode = true, LastModified = DateTime.Now }));
            var devices = Open<DevicesListViewModel>(storage.StorageItems[0]);
            // Only Hall is chosen, so Stairs must stay out of the report.
            Select(devices.Items.Single(d => d.Name == "Hall"));
            devices.DeviceReportCommand.Execute(null);
            AppHarness.Idle();
            ((DeviceStatusReportViewModel)AppHarness.Top).SendReportCommand.Execute(null);
            AppHarness.Idle();

            // Exactly one shared file may start with DeviceStatusReport-.
            var html = File.ReadAllText(Assert.Single(SharedFiles("DeviceStatusReport-")));
            Assert.Contains("Hall profile", html);
            Assert.DoesNotContain("Former", html);
            Assert.Contains(AppResources.NotificationPresentationModeMessage, html);
            Assert.DoesNotContain("Stairs", html);
        }

        // A project's devices with their admin passwords, the user passwords left out.
        [Fact]
        public void PasswordReportOfAProjectHasOnlyTheIncludedPasswords()
        {
            var storage = StartAsTestUser();
            Generate(storage, "Generate Project with 5 Devices");
            var report = Open<PasswordsReportViewModel>(Open<ReportsViewModel>(storage.StorageItems[4]).ReportItems[0]);
            // The queued answer picks Project in the dialog that the source-type command shows
            // next.
            AppHarness.Dialogs.Enqueue(AppResources.Project);
            report.SelectSourceTypeCommand.Execute(null);
            AppHarness.Idle();
            ((SelectProjectViewModel)AppHarness.Top).OkCommand.Execute(null);
            AppHarness.Idle();
            // User passwords are left out and admin passwords put in, so each is checked below.
            report.IsUserPasswordIncluded = false;
            report.IsAdminPasswordIncluded = true;
            report.SendReportCommand.Execute(null);
            AppHarness.Idle();

            var html = File.ReadAllText(Assert.Single(SharedFiles("PasswordReport-")));
            // Every stored device's admin password must appear in the HTML.
            Assert.All(Run(Mvx.Resolve<IKnownDeviceDataStore>().LoadAllAsync()), d => Assert.Contains(d.AdminPassword, html));
            // Checks that the user-password label is absent, not only the password values.
            Assert.DoesNotContain(AppResources.UserPassword, html);
        }

        // Selected profiles and devices become files; same-named devices get numbered
        // files; an empty selection shares nothing.
        [Fact]
        public void SelectedProfilesAndDevicesAreSharedAsFiles()
        {
            var storage = StartAsTestUser();
            Generate(storage, "Generate 5 Configurations");
            var profiles = Open<ManageConfigurationsViewModel>(storage.StorageItems[1]);
            // With nothing selected no chooser names a file, so the list stays empty.
            profiles.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            Assert.Empty(SharedFiles());
            Select(profiles.Items[0]);
            profiles.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            // One selected profile gives one .luxeyeconfig file that carries its name.
            var profile = Assert.Single(SharedFiles());
            Assert.EndsWith(".luxeyeconfig", profile);
            Assert.Contains(profiles.Items[0].Configuration.Name, File.ReadAllText(profile));

            // Two devices with the same name and different serial numbers.
            Save(new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", SerialNumber = "S-1" });
            Save(new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", SerialNumber = "S-2" });
            var devices = Open<DevicesListViewModel>(storage.StorageItems[0]);
            // Selects every device in the list.
            devices.Items.ToList().ForEach(Select);
            devices.SendSelectedItemsCommand.Execute(null);
            AppHarness.Idle();
            // Same-named devices share a base name, and one file gets "(1)"; ordering by length
            // puts "Hall(1).luxeyecontroller" before "Hall.luxeyecontroller".
            Assert.Equal(new[] { "Hall(1).luxeyecontroller", "Hall.luxeyecontroller" }, SharedFiles().Where(File.Exists).Select(Path.GetFileName).OrderByDescending(f => f.Length));
        }

        // The SHA-1 of the database and the database, encrypted with the password; no
        // file name, or encryption on with no password, backs up nothing; encryption switched off
        // after a password was typed leaves the backup plain.
        [Fact]
        public void BackupIsTheHashedDatabaseEncryptedWithThePassword()
        {
            StartAsTestUser().StartBackUpCommand.Execute(null);
            AppHarness.Idle();
            var backup = (BackUpViewModel)AppHarness.Top;
            // An empty file name; this attempt must back up nothing.
            backup.FileName = "";
            backup.StartBackUpCommand.Execute(null);
            backup.FileName = "site";
            // Encryption on with no password typed; this attempt must back up nothing too.
            backup.IsEncryptActive = true;
            backup.StartBackUpCommand.Execute(null);
            AppHarness.Idle();
            // Neither attempt led to a share.
            Assert.Empty(SharedFiles());
            backup.Password = "secret";
            backup.StartBackUpCommand.Execute(null);
            AppHarness.Idle();

            var file = Assert.Single(SharedFiles());
            Assert.Equal("site.luxeyedb", Path.GetFileName(file));
            var crypto = Mvx.Resolve<ICryptographyService>();
            // Decrypted with the same password, the content is the 20-byte SHA-1 hash followed by
            // the database bytes.
            var content = crypto.Decrypt(File.ReadAllBytes(file), "secret");
            Assert.Equal(crypto.ComputeSha1(content.Skip(20).ToArray()), content.Take(20));
            // The bytes after the hash are the database file at DbPath, byte for byte.
            Assert.Equal(File.ReadAllBytes(Mvx.Resolve<IConnectionProvider>().DbPath), content.Skip(20));

            // The password stays typed, but with encryption off the file is the plain hash plus
            // database, so it is checked without Decrypt.
            backup.IsEncryptActive = false;
            backup.StartBackUpCommand.Execute(null);
            AppHarness.Idle();
            var plain = File.ReadAllBytes(Assert.Single(SharedFiles()));
            Assert.Equal(crypto.ComputeSha1(plain.Skip(20).ToArray()), plain.Take(20));
        }

        // Started with a profile file, the app shows save-as with that profile and saves it.
        [Fact]
        public void StartWithAProfileFileSavesItThroughSaveAs()
        {
            // Starts with a serialized profile named Office, whose description is Floor 2.
            AppHarness.Start(file: Write(AppHarness.NewHome(), ".luxeyeconfig", Profile("Office")));
            var saveAs = Assert.IsType<SaveConfigurationViewModel>(AppHarness.Top);
            Assert.Equal("Office", saveAs.Name);
            saveAs.SaveCommand.Execute(null);
            AppHarness.Idle();

            // The description shows that the stored profile is the one from the file, not just one
            // with the same name.
            Assert.Equal("Floor 2", Run(Mvx.Resolve<IConfigurationDataStore>().LoadAsync("Office")).Description);
            Assert.IsNotType<SaveConfigurationViewModel>(AppHarness.Top);
        }

        // A controller with a known serial number overwrites the known one, under its id, only
        // when the user confirms.
        [Fact]
        public void StartWithAControllerFileOverwritesAKnownOneOnlyWhenConfirmed()
        {
            // The first start creates the home folder that the later starts reuse.
            var home = AppHarness.Start();
            Gates.Pass();
            // A known controller with serial S-1; the file carries a new id and name with the same
            // serial number.
            var known = Save(new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", SerialNumber = "S-1" });
            var file = Write(home, ".luxeyecontroller", DataContractSerializerHelper.SerializeToString(new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall west", SerialNumber = "S-1" }));
            var devices = Mvx.Resolve<IKnownDeviceDataStore>();

            // Started again in the same home with the file, the app shows a confirm; until it is
            // answered, the stored device keeps its old name.
            AppHarness.Start(home: home, file: file);
            Assert.StartsWith("Confirm: Hall west - " + AppResources.ControllerAllreadyExistOnSaveMessage, AppHarness.Dialogs.Shown.Last().ToString());
            Assert.Equal("Hall", Run(devices.LoadDeviceBySerialNumberAsync("S-1")).Name);

            // The queued true answers the next confirm with yes.
            AppHarness.Dialogs.Enqueue(true);
            // The same file handed over again while the app runs.
            var app = AndroidHost.Application;
            // An ActionView intent with the file's Uri, sent to the Admin SplashScreen as the
            // system would hand the file over.
            app.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(file))).SetClass(app, typeof(Syrovio.LUXeye.Admin.SplashScreen)));
            AppHarness.Idle();
            var stored = Run(devices.LoadDeviceBySerialNumberAsync("S-1"));
            // The name comes from the file and the Id from the known record, so the overwrite
            // keeps the stored id.
            Assert.Equal(("Hall west", known.Id), (stored.Name, stored.Id));
        }

        // Why a handed-over file is not imported; database and firmware files are recognised and
        // left alone (null: nothing shown).
        [Theory]
        [InlineData(AppType.Admin, ".luxeyeconfig", false, false, "Alert: Failed to import profile.")]
        [InlineData(AppType.User, ".luxeyeconfig", true, false, "Alert: {ImportOnlyInConfigApp}")]
        [InlineData(AppType.Admin, ".luxeyeconfig", true, true, "snackbar: {StoragePermissionDenied}")]
        [InlineData(AppType.Admin, ".luxeyedb", true, false, null)]
        [InlineData(AppType.Admin, ".bin", true, false, null)]
        public void AFileThatIsNotImportedShowsWhy(AppType flavour, string extension, bool parses, bool denied, string shown)
        {
            // Each case gets a new home folder.
            var home = AppHarness.NewHome();
            // For .luxeyedb and .bin the content is a valid profile too, so only the extension
            // makes them be left alone.
            var file = Write(home, extension, parses ? Profile("Rest") : "not a profile");
            var permissions = (PermissionsImplementation)CrossPermissions.Current;
            if (denied)
                permissions.Statuses[Permission.Storage] = PermissionStatus.Denied;
            try
            {
                AppHarness.Start(flavour, home, file);
            }
            finally
            {
                // Cleared in the finally block, so a start that throws leaves no storage denial
                // for the tests that run next.
                permissions.Statuses.Clear();
            }

            // Null means no dialog at all; otherwise each {Name} is replaced by the resource
            // string of that name before matching, as with {ImportOnlyInConfigApp}.
            if (shown == null)
                Assert.Empty(AppHarness.Dialogs.Shown);
            else
                Assert.Contains(Regex.Replace(shown, @"\{(\w+)\}", m => AppResources.ResourceManager.GetString(m.Groups[1].Value)), AppHarness.Screen);
            // No case may reach save-as.
            Assert.DoesNotContain("SaveConfigurationView", AppHarness.Screen);
        }

        /// <summary>
        /// A DALI meeting-room profile with the description Floor 2, serialized as the import reads
        /// it.
        /// </summary>
        private static string Profile(string name) =>
            DataContractSerializerHelper.SerializeToString(new Configuration(ProfileType.MeetingRoom, EsmxType.Dali) { Name = name, Description = "Floor 2" });

        private static string Write(string home, string extension, string content)
        {
            // Creates the home folder if it is missing; the file is always named handed-over plus
            // the extension, so a second Write in the same home replaces it.
            var file = Path.Combine(Directory.CreateDirectory(home).FullName, "handed-over" + extension);
            File.WriteAllText(file, content);
            return file;
        }

        private static StorageViewModel StartAsTestUser()
        {
            AppHarness.Start();
            // Passes the gates under this user, the one for whom Storage offers the test-data
            // entry.
            Gates.Pass("Test Syrovio", "Syrovio");
            var menu = (MasterDetailViewModel)AppHarness.Presenter.RootMasterDetailPage.BindingContext;
            // Opens Storage through the menu item's own command rather than through the list
            // selection.
            menu.MenuItems.Single(m => m.Title == AppResources.Storage).ActionCommand.Execute(null);
            AppHarness.Idle();
            return (StorageViewModel)AppHarness.Top;
        }

        // The storage page's test-data entry (test user only).
        private static void Generate(StorageViewModel storage, params string[] actions)
        {
            foreach (var action in actions)
            {
                // Queued before the click, so the dialog that the item shows picks this action.
                AppHarness.Dialogs.Enqueue(action);
                storage.StorageItems.Last().ClickItemCommand.Execute(null);
                // Waits until loading ends before the next action starts.
                Devices.Until(() => !AppHarness.Dialogs.IsLoading);
            }
        }

        private static T Open<T>(ListItemViewModel item)
        {
            item.ClickItemCommand.Execute(null);
            AppHarness.Idle();
            // The double cast lets T be any type; a wrong T throws InvalidCastException.
            return (T)(object)AppHarness.Top;
        }

        // A tap on the icon of the item's row in the list of the page on top.
        private static void Select(ListItemViewModel item)
        {
            // The page on top must hold exactly one ListView in its Grid; Single throws otherwise.
            var list = ((Grid)((ContentPage)AppHarness.Presenter.TryGetTopmostView()).Content).Children.OfType<ListView>().Single();
            // Finds the cell bound to the item, then runs the command of the first gesture on the
            // row's first Image.
            var row = (Grid)list.TemplatedItems.Cast<ViewCell>().Single(c => c.BindingContext == item).View;
            ((TapGestureRecognizer)row.Children.OfType<Image>().First().GestureRecognizers[0]).Command.Execute(null);
        }

        private static DeviceInfo Save(DeviceInfo device)
        {
            Run(Mvx.Resolve<IKnownDeviceDataStore>().SaveOrUpdateAsync(device));
            return device;
        }

        // Store calls come back on the main thread.
        private static T Run<T>(Task<T> task)
        {
            // Pumps the main loop before blocking, so the wait does not stall on the work the
            // store sends back.
            Run((Task)task);
            return task.Result;
        }

        private static void Run(Task task)
        {
            AppHarness.Idle();
            task.Wait();
        }

        // The files named by the stream Uris of the last share intent, in the app's share folder.
        private static string[] SharedFiles(string prefix = "")
        {
            // The last chooser intent; with none, an empty string gives an empty array.
            var intent = AndroidHost.Shown.LastOrDefault(s => s.StartsWith("intent: android.intent.action.CHOOSER")) ?? "";
            var folder = Path.Combine(AndroidHost.Application.FilesDir.Path, "share");
            return Regex.Matches(intent, @"content://\S+/share/([^\s\]]+)")
                .Select(m => Path.Combine(folder, Uri.UnescapeDataString(m.Groups[1].Value)))
                .Where(f => Path.GetFileName(f).StartsWith(prefix)).ToArray();
        }
    }
}
