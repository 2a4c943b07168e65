/*
 * Runs the known-device and project stores against a real SQLite file in the temp folder, shared
 * through one connection provider. The test checks that a project lists the devices it was
 * inserted with, and that removing it leaves those devices with no project. The file is closed and
 * deleted in the finally block whether the asserts pass or not.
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
using Xunit;

namespace LUXeye.Tests
{
    public class ProjectDataStoreTests
    {
        /// <summary>
        /// A minimal provider over a fixed path; InitConnection does nothing because the async
        /// connection is already made in the constructor.
        /// </summary>
        private class FileConnection : IConnectionProvider
        {
            public FileConnection(string path)
            {
                DbPath = path;
                Connection = new SQLiteAsyncConnection(path);
            }

            public SQLiteAsyncConnection Connection { get; }
            public string DbPath { get; }
            /// <summary>
            /// Blocks until the close ends, so the File.Delete that follows it in the finally block
            /// finds the file closed.
            /// </summary>
            public void CloseConnection() => Connection.CloseAsync().Wait();
            public void InitConnection() { }
        }

        // Projects job: a project keeps the devices added to it, and deleting it frees them.
        [Fact]
        public async Task DeletingAProjectFreesItsDevices()
        {
            // A new Guid in the file name keeps each run's database apart.
            var connection = new FileConnection(Path.Combine(Path.GetTempPath(), $"luxeye-{Guid.NewGuid()}.db"));
            try
            {
                var devices = new KnownDeviceDataStore(connection);
                var projects = new ProjectDataStore(connection);
                var hall = new DeviceInfo { Id = Guid.NewGuid(), Name = "Hall" };
                var stairs = new DeviceInfo { Id = Guid.NewGuid(), Name = "Stairs" };
                // Both devices are stored before the project that lists them is inserted.
                await devices.SaveOrUpdateAsync(hall);
                await devices.SaveOrUpdateAsync(stairs);

                await projects.InsertAsync(new Project { Name = "Site", Devices = new List<DeviceInfo> { hall, stairs } });
                // The project's Id is read back from the single project in the store, for the
                // loads below.
                var project = (await projects.LoadAllAsync()).Single();
                Assert.Equal(2, (await projects.LoadWithDevicesAsync(project.Id)).Devices.Count);
                // Empty: both stored devices now belong to the project.
                Assert.Empty(await devices.LoadDevicesWithNoProjectAsync());

                // RemoveAsync is handed the project as loaded with its devices.
                await projects.RemoveAsync(await projects.LoadWithDevicesAsync(project.Id));

                Assert.Empty(await projects.LoadAllAsync());
                // Both devices are still stored after the removal, now with no project.
                Assert.Equal(2, (await devices.LoadDevicesWithNoProjectAsync()).Count);
            }
            finally
            {
                connection.CloseConnection();
                File.Delete(connection.DbPath);
            }
        }
    }
}
