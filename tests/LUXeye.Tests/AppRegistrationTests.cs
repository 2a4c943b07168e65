using System;
using System.IO;
using Android.Content;
using Android.StandIn;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Droid;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Services;
using Xunit;

namespace LUXeye.Tests
{
    public class AppRegistrationTests
    {
        // At start the app registers every *Service class once under its interface, a new event
        // component for each view model, and a parameter factory that follows the active controller.
        [Fact]
        public void StartRegistersServicesOnceAndFactoriesPerResolve()
        {
            var home = Path.Combine(Path.GetTempPath(), "luxeye-tests", Guid.NewGuid().ToString());
            new AdminSetup(AndroidHost.Start("test.luxeye", "LUXeye", "1.0", home)).Initialize();

            var userService = Mvx.Resolve<IUserService>();
            Assert.IsType<UserService>(userService);
            Assert.Same(userService, Mvx.Resolve<IUserService>());
            Assert.Same(Mvx.Resolve<IDeviceErrorService>(), Mvx.Resolve<IDeviceErrorService>());

            Assert.NotSame(Mvx.Resolve<IEventAggregatorComponent>(), Mvx.Resolve<IEventAggregatorComponent>());
            Assert.Null(Mvx.Resolve<ILuxEyeControllerManager>().ActiveController);
            Assert.Null(Mvx.Resolve<IParameterFactory>());
        }

        private class AdminSetup : DroidSetup
        {
            public AdminSetup(Context applicationContext) : base(applicationContext, AppType.Admin)
            {
            }
        }
    }
}
