/*
 * Runs the app's data stores and its commissioning service against one SQLite file per test. The
 * constructor creates a uniquely named temporary folder and a FileConnectionProvider on a database
 * inside it, and every store in a test is built on that one provider. Dispose closes the
 * connection and then removes the folder. xUnit makes a new instance for each test method, so no
 * test sees another's rows. The tests check that a project links and later releases its devices,
 * that a Filter narrows commissionings by date, device type and project, and that a commissioning
 * left as current is moved into the history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.DataStores;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Services;
using Prism.Events;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;
using Xunit;

namespace LUXeye.Tests
{
    // The stores against a real SQLite file in a temporary folder.
    public class DataStoreTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "luxeye-" + Guid.NewGuid());
        private readonly FileConnectionProvider _connection;

        public DataStoreTests()
        {
            Directory.CreateDirectory(_folder);
            _connection = new FileConnectionProvider(Path.Combine(_folder, "luxeye.db3"));
        }

        public void Dispose()
        {
            // The connection is closed before the delete, because the open database file sits
            // inside the folder for as long as the connection lives.
            _connection.CloseConnection();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ProjectKeepsItsDevicesUntilItIsDeleted()
        {
            var devices = new KnownDeviceDataStore(_connection);
            var projects = new ProjectDataStore(_connection);
            var first = new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", Type = EsmxType.Dali };
            var second = new DeviceInfo { Id = Guid.NewGuid(), Name = "Stairs", Type = EsmxType.Switch };
            await devices.SaveOrUpdateAsync(first);
            await devices.SaveOrUpdateAsync(second);

            var project = new Project { Name = "Office", CreationDate = DateTime.Now, Devices = new List<DeviceInfo> { first, second } };
            // LoadWithDevicesAsync and LoadAsync below look the project up by the Id it has after
            // this insert.
            await projects.InsertAsync(project);

            var loaded = await projects.LoadWithDevicesAsync(project.Id);
            Assert.Equal(new[] { "Hall", "Stairs" }, loaded.Devices.Select(d => d.Name).OrderBy(n => n));
            // Both saved devices now belong to the project, so none is left without one.
            Assert.Empty(await devices.LoadDevicesWithNoProjectAsync());

            await projects.RemoveAsync(loaded);

            Assert.Null(await projects.LoadAsync(project.Id));
            // Removing the project deletes only the project: both devices remain and count again
            // as having no project.
            Assert.Equal(2, (await devices.LoadDevicesWithNoProjectAsync()).Count);
        }

        [Fact]
        public async Task FilterSelectsCommissioningsByPeriodTypeAndProject()
        {
            var devices = new KnownDeviceDataStore(_connection);
            var projects = new ProjectDataStore(_connection);
            var commissionings = new CommissioningDataStore(_connection);
            var dali = new DeviceInfo { Id = Guid.NewGuid(), Name = "Dali", Type = EsmxType.Dali };
            var relay = new DeviceInfo { Id = Guid.NewGuid(), Name = "Relay", Type = EsmxType.Switch };
            await devices.SaveOrUpdateAsync(dali);
            await devices.SaveOrUpdateAsync(relay);
            var project = new Project { Name = "Office", Devices = new List<DeviceInfo> { dali } };
            await projects.InsertAsync(project);

            var day = new DateTime(2020, 3, 5);
            // These are three commissionings: the Dali device at 09:00 on 5 March and again three
            // days earlier, and the relay at 15:00 on 5 March.
            foreach (var (device, date) in new[] { (dali, day.AddHours(9)), (dali, day.AddDays(-3)), (relay, day.AddHours(15)) })
            {
                await commissionings.InsertAsync(new Commissioning(device, new Configuration()) { LastModified = date });
            }

            // The range runs from 00:00:00 to 23:59:59 of 5 March, so it holds the 09:00 and 15:00
            // rows and not the one from 2 March.
            var filter = new Filter { PeriodType = PeriodType.Day, From = day, To = day.AddDays(1).AddSeconds(-1) };
            Assert.Equal(2, await commissionings.CountFilteredCommissioningsAsync(filter));

            // Adding the device type leaves only the relay's row from that day.
            filter.DeviceType = EsmxType.Switch;
            var relayOnThatDay = Assert.Single(await commissionings.LoadFilteredCommissioningsAsync(filter));
            Assert.Equal("Relay", relayOnThatDay.DeviceInfo.Name);

            filter.Reset();
            Assert.False(filter.IsSet);
            // After the reset only the project narrows the choice; the project holds just the Dali
            // device, so both of its rows match whatever their date.
            filter.ProjectIds = new List<int> { project.Id };
            var inProject = await commissionings.LoadFilteredCommissioningsAsync(filter);
            Assert.Equal(2, inProject.Count);
            // The joined rows keep their own keys, so one of them can be deleted.
            await commissionings.RemoveAsync(inProject[0]);
            // Three rows were inserted and one removed.
            Assert.Equal(2, await commissionings.CountAllAsync());
        }

        [Fact]
        public async Task CommissioningLeftFromTheLastRunMovesIntoTheHistory()
        {
            var current = new CurrentCommissioningDataStore(_connection);
            var history = new CommissioningDataStore(_connection);
            var device = new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall", Type = EsmxType.Dali };
            var saved = new DateTime(2020, 3, 5, 9, 0, 0);
            await current.SaveOrUpdateAsync(new CurrentCommissioning
            {
                DeviceInfo = device, DeviceId = device.Id, Type = device.Type, LastModified = saved, PresentationMode = true,
                Configuration = new Configuration(EsmxType.Dali)
            });

            // Nothing here awaits the move of the leftover commissioning, so the loop below polls
            // the history for it.
            new CommissioningService(null, history, current, new EventAggregator()).EnsureStarted();

            // This waits at most 50 rounds of 100 ms, about five seconds, and ends as soon as the
            // history holds a row.
            for (var i = 0; i < 50 && await history.CountAllAsync() == 0; i++)
            {
                await Task.Delay(100);
            }
            // The history copy keeps the saved date, presentation mode, device and configuration
            // type of the current row, and the current store ends up empty.
            var archived = Assert.Single(await history.LoadAllAsync());
            Assert.Equal(saved, archived.LastModified);
            Assert.True(archived.PresentationMode);
            Assert.Equal("Hall", archived.DeviceInfo.Name);
            Assert.Equal(EsmxType.Dali, archived.Configuration.Type);
            Assert.Empty(await current.LoadAllAsync());
        }

        /// <summary>
        /// Opens an SQLiteAsyncConnection on the given file at construction; InitConnection opens a
        /// new one on the same path and replaces Connection.
        /// </summary>
        internal class FileConnectionProvider : IConnectionProvider
        {
            public FileConnectionProvider(string dbPath)
            {
                DbPath = dbPath;
                InitConnection();
            }

            public SQLiteAsyncConnection Connection { get; private set; }

            public string DbPath { get; }

            public void CloseConnection()
            {
                // Blocks until the close ends, because the synchronous Dispose cannot await it.
                Connection.CloseAsync().Wait();
            }

            public void InitConnection()
            {
                Connection = new SQLiteAsyncConnection(DbPath);
            }
        }
    }
}
