/*
 * Fills and empties the app's local data stores with random sample projects, devices,
 * configurations and commissionings. Each store is resolved from the MvvmCross container at call
 * time through GetService, and every insert or update is awaited before the next one starts.
 * Projects are inserted with no devices and then updated once their device list exists.
 * GenerateCommissionings reads the devices already in the known-device store, so devices have to
 * be generated first or it returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;
using Project = Syrovio.LUXeye.Core.Models.App.Project;

namespace Syrovio.LUXeye.Core.Utils
{
    public static class DatabaseUtils
    {
        public static async Task ClearDataBaseAsync()
        {
            // The stores are cleared one after another; if one call throws, the exception
            // propagates and the stores after it keep their data.
            await GetService<ICommissioningDataStore>().RemoveAllAsync();
            await GetService<ICurrentCommissioningDataStore>().RemoveAllAsync();
            await GetService<IKnownDeviceDataStore>().RemoveAllAsync();
            await GetService<IProjectDataStore>().RemoveAllAsync();
            await GetService<IConfigurationDataStore>().RemoveAllAsync();
        }

        /// <summary>
        /// Adds 12 dummy Devices and a dummy Project holding 10 of them.
        /// </summary>
        public static async Task Add10DevicesAsync()
        {
            var random = new Random();
            // random.Next(10) gives 0 to 9 and random.Next(80) gives 0 to 79, so the argument
            // passed for either random string can be 0.
            var project = new Project
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(random.Next(10)),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(random.Next(80), true),
                CreationDate = DateTime.Now,
                Latitude = random.NextDouble(),
                Longitude = random.NextDouble()
            };
            var projectDataStore = GetService<IProjectDataStore>();
            // The project is stored here with no devices; the device list is attached by the
            // UpdateAsync call after the loop.
            await projectDataStore.InsertAsync(project);

            var devices = new List<DeviceInfo>();
            // Twelve devices are created and saved, but only the first ten are linked to the
            // project, so two are left as known devices that belong to no project.
            for (var i = 0; i < 12; i++)
            {
                // Type is Dali for an even random number and Switch for an odd one.
                // random.Next(-7, 0) excludes 0, so LastAccess falls between 7 days and 1 day
                // before now; for example, -3 gives three days ago.
                var deviceInfo = new DeviceInfo
                {
                    Id = Guid.NewGuid(),
                    Name = "Device " + Utils.GetHumanReadableRandomString(random.Next(10)),
                    Description = "Description of device " + Utils.GetHumanReadableRandomString(random.Next(80), true),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = random.Next()%2 == 0 ? EsmxType.Dali : EsmxType.Switch,
                    LastAccess = DateTime.Now.AddDays(random.Next(-7, 0))
                };
                devices.Add(deviceInfo);
                // Each device is saved to the known-device store as soon as it is built, before
                // the project update.
                await GetService<IKnownDeviceDataStore>().SaveOrUpdateAsync(deviceInfo);
            }

            // Add 10 devices to the project
            project.Devices = devices.Take(10).ToList();
            await projectDataStore.UpdateAsync(project);
        }

        /// <summary>
        /// Generates and stores a new project with some devices
        /// </summary>
        public static async Task GenerateProjectWithDevices(int devicesNumber)
        {
            var random = new Random();
            var project = new Project
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(random.Next(10)),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(random.Next(80), true),
                CreationDate = DateTime.Now,
                Latitude = random.NextDouble(),
                Longitude = random.NextDouble()
            };
            var projectDataStore = GetService<IProjectDataStore>();
            await projectDataStore.InsertAsync(project);
            
            // GenerateDevices already saves each device in the known-device store, so the project
            // update only links them.
            var devices = await GenerateDevices(devicesNumber);

            project.Devices = devices;
            await projectDataStore.UpdateAsync(project);
        }

        /// <summary>
        /// Builds devicesNumber random devices, saving each one as it goes, and returns them in
        /// creation order. If devicesNumber is zero or negative, the loop does not run and an empty
        /// list is returned with nothing saved.
        /// </summary>
        public static async Task<List<DeviceInfo>> GenerateDevices(int devicesNumber)
        {
            var random = new Random();

            var devices = new List<DeviceInfo>();
            for (var i = 0; i < devicesNumber; i++)
            {
                var deviceInfo = new DeviceInfo
                {
                    Id = Guid.NewGuid(),
                    Name = "Device " + Utils.GetHumanReadableRandomString(random.Next(10)),
                    Description = "Description of device " + Utils.GetHumanReadableRandomString(random.Next(80), true),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = random.Next()%2 == 0 ? EsmxType.Dali : EsmxType.Switch,
                    LastAccess = DateTime.Now.AddDays(random.Next(-7, 0))
                };
                devices.Add(deviceInfo);
                await GetService<IKnownDeviceDataStore>().SaveOrUpdateAsync(deviceInfo);
            }
            return devices;
        }

        /// <summary>
        /// Generate a certain number of commissionings using already existing devices.
        /// </summary>
        public static async Task<bool> GenerateCommissionings(int count)
        {
            var commissioningDataStore = GetService<ICommissioningDataStore>();

            var devicesTask = GetService<IKnownDeviceDataStore>().LoadAllAsync();
            var devices = await devicesTask;
            // With no stored devices, or a count of zero or less, nothing is inserted and the
            // result is false.
            if (devices.Count == 0 || count <= 0) return false;

            try
            {
                var random = new Random();

                for (var i = 0; i < count; i++)
                {
                    // random.Next(devices.Count) gives an index from 0 to Count-1, and the same
                    // device can be picked more than once.
                    var randomDevice = devices[random.Next(devices.Count)];

                    // The configuration takes the chosen device's Type.
                    var configuration = new Configuration
                    {
                        Type = randomDevice.Type,
                        Name = "ConfigName_" + Utils.GetHumanReadableRandomString(random.Next(10)),
                        Description = "Config Description " + Utils.GetHumanReadableRandomString(random.Next(80), true)
                    };

                    // FwVersion has three components from 0 to 99; for example, 4, 17 and 93 give
                    // "4.17.93" through ToString(3). LastModified lies 1 to 1000 days in the past.
                    var commissioning = new Commissioning(randomDevice, configuration)
                    {
                        FwVersion = new Version(random.Next(0, 100), random.Next(0, 100), random.Next(0, 100)).ToString(3),
                        LastModified = DateTime.Now.AddDays(random.Next(-1000, 0))
                    };
                    await commissioningDataStore.InsertAsync(commissioning);
                }
            }
            catch (Exception)
            {
                // Any failure ends the loop with false, but commissionings inserted before the
                // failure stay in the store.
                return false;
            }

            // True only after all count commissionings have been inserted.
            return true;
        }

        /// <summary>
        /// Generates a certain number of configurations and stores them in database
        /// </summary>
        /// <param name="configurations">Configuration count</param>
        public static async Task GenerateConfigurations(int configurations)
        {
            var configurationDataStore = GetService<IConfigurationDataStore>();
            var random = new Random();
            // profileCount is the number of ProfileType members and is used below as the modulus
            // for picking a profile.
            var profileCount = Enum.GetValues(typeof (ProfileType)).Length;
            for (var i = 0; i < configurations; i++)
            {
                var type = random.Next() % 2 == 0 ? EsmxType.Dali : EsmxType.Switch;
                // random.Next() % profileCount gives an index from 0 to profileCount-1, which is
                // cast straight to ProfileType; with three members, for example, it yields 0, 1 or
                // 2.
                var configuration = new Configuration((ProfileType) (random.Next() % profileCount), type)
                {
                    Name = "Configuration " + Utils.GetHumanReadableRandomString(random.Next(5)),
                    Description = "Description of Configuration " + Utils.GetHumanReadableRandomString(random.Next(80), true)
                };

                await configurationDataStore.InsertAsync(configuration);
            }
        }

        /// <summary>
        /// Resolves from the MvvmCross container on every call, so the registrations current at
        /// that moment are used.
        /// </summary>
        private static TService GetService<TService>()
            where TService : class
        {
            return Mvx.Resolve<TService>();
        }
    }
}
