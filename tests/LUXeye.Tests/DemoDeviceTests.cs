/*
 * Runs the app's controller against a simulated DALI device. Each test gets a fresh container
 * holding an event aggregator, a command queue and two data stores that share a new database file,
 * and then builds a controller on a mock device. The tests write a parameter and read it back,
 * load the stored configuration pages, and check that a light-level write is reported as an event
 * once notifications are started.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Prism.Events;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.DataStores;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Services;
using Xunit;

namespace LUXeye.Tests
{
    /// <summary>
    /// Mvx registrations are process-wide, so these tests must not run alongside others that use
    /// the container.
    /// </summary>
    [CollectionDefinition(nameof(DemoDeviceTests), DisableParallelization = true)]
    public class DemoDeviceCollection
    {
    }

    // The app's controller on a simulated DALI device (the emulator and demo-mode path).
    [Collection(nameof(DemoDeviceTests))]
    public class DemoDeviceTests
    {
        private readonly IEventAggregator _eventAggregator = new EventAggregator();
        private readonly LuxEyeController _controller;

        public DemoDeviceTests()
        {
            // xUnit builds a new instance for each test, so the container is reset and re-filled
            // every time.
            MvxSimpleIoCContainer.Initialize();
            // A unique file name keeps rows one test stores out of the next; both data stores
            // share this file.
            var connectionProvider = new DataStoreTests.FileConnectionProvider(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
            Mvx.RegisterSingleton<IEventAggregator>(_eventAggregator);
            Mvx.RegisterSingleton<ICommandQueue>(new CommandQueue(false, 5000, false));
            Mvx.RegisterSingleton<IKnownDeviceDataStore>(new KnownDeviceDataStore(connectionProvider));
            Mvx.RegisterSingleton<IConfigurationDataStore>(new ConfigurationDataStore(connectionProvider));

            var device = new EsmdDeviceMock(DeviceMock.DeviceInfoStates.IsNotFactoryNewNoAdminPwdNoUserPwd, "Hall", Guid.NewGuid(), 0);
            _controller = new LuxEyeController(device);
        }

        [Fact]
        public async Task WrittenConfigurationParameterIsReadBack()
        {
            await _controller.Configuration.ConfigParameters.RegulationValue.SetAsync(120);

            // A separate parameter on the same property id reads the value back, so the check does
            // not rest on the object that was set.
            var regulationValue = _controller.ParameterFactory.CreateParameter<ushort>(
                Syrovio.LUXeye.Core.Models.DeviceBleParameters.ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue);
            Assert.Equal(120, await regulationValue.GetAsync(true));
        }

        [Fact]
        public async Task ConfigurationLoadReadsTheStoredPages()
        {
            await _controller.LoadConfigurationParametersFastAsync(true);

            var parameters = _controller.Configuration.ConfigParameters;
            Assert.Equal("SingleOffice", _controller.Configuration.Name);
            Assert.Equal(10, parameters.Tolerance.Value);
            Assert.Equal(100, parameters.MaxLightLevel.Value);
            Assert.Equal(15 * 60, parameters.SwitchOffDelayTime.Value);
            Assert.Equal(80, parameters.RegulationValue.Value);
        }

        [Fact]
        public async Task WrittenLightLevelIsReported()
        {
            // TrySetResult ignores any reports after the first, which SetResult would reject with
            // an exception.
            var reported = new TaskCompletionSource<byte>();
            // The subscription comes before notifications start, so the first report cannot be
            // missed.
            _eventAggregator.GetEvent<DeviceLightLevelChangedEvent>().Subscribe(m => reported.TrySetResult(m.LightLevel));
            await _controller.StartNotificationsAsync(true);

            await _controller.LightLevel.SetAsync(42);

            // WaitAsync bounds the wait, so a missing event fails the test after five seconds
            // instead of hanging it.
            Assert.Equal(42, await reported.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(42, await _controller.LightLevel.GetAsync());
        }
    }
}
