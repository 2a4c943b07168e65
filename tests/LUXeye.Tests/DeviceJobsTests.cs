using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Xamarin.Forms;
using Xunit;
using Android.StandIn;

namespace LUXeye.Tests
{
    public class DeviceJobsTests
    {
        // Job 8: Demo -> LUXeye D: the app acts as connected to a demo controller that holds the
        // single-office configuration.
        [Fact]
        public void DemoModeConnectsADemoControllerWithTheSingleOfficeConfiguration()
        {
            var controller = Devices.DemoController();

            Assert.Equal(ControllerState.Demo, controller.State);
            Assert.Equal(EsmxType.Dali, controller.Type);
            Assert.IsType<HomeViewModel>(AppHarness.Top);
            Assert.Equal(controller.Name, AppHarness.Top.Title);
            var device = new LuxEyeController(controller.BleDevice);
            Assert.Equal("SingleOffice", Devices.Read(() => device.Configuration.Info.Name.GetAsync()));
            Assert.Equal("SingleOffice", controller.Configuration.Name);
        }
    }

    /// <summary>Connected controllers from the app's start, for the device jobs' tests.</summary>
    internal static class Devices
    {
        /// <summary>Runs the main thread until the condition holds (or the limit passes).</summary>
        internal static bool Until(Func<bool> condition, int seconds = 5)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
                MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(200));
            return condition();
        }

        /// <summary>The first-start gates: accepts the agreement and, in the admin app, enters the user.</summary>
        internal static void PastGates()
        {
            ((AgreementViewModel)AppHarness.Top).IAcceptCommand.Execute(null);
            AppHarness.Idle();
            if (AppHarness.Top is UserDetailsViewModel user)
            {
                user.Name = "Max";
                user.Company = "Syrovio";
                user.SaveCommand.Execute(null);
                AppHarness.Idle();
            }
        }

        /// <summary>Taps the menu entry with this title, as the menu's list does.</summary>
        internal static BaseViewModel Menu(string title)
        {
            var menu = (ContentPage)AppHarness.Presenter.RootMasterDetailPage.Master;
            var list = Descendants(menu).OfType<ListView>().First();
            list.SelectedItem = ((MasterDetailViewModel)menu.BindingContext).MenuItems.First(m => m.Title == title);
            AppHarness.Idle();
            return AppHarness.Top;
        }

        /// <summary>Started app, past the gates, with its device list open and scanned.</summary>
        internal static AvailableDevicesListViewModel DeviceList(AppType flavour = AppType.Admin, SimulatedRadio radio = null)
        {
            AppHarness.Start(flavour, radio: radio);
            PastGates();
            var list = (AvailableDevicesListViewModel)Menu(Syrovio.LUXeye.Core.Resources.AppResources.ListOfDevices);
            Until(() => list.Devices.Count == 2);
            return list;
        }

        /// <summary>The app in demo mode (Demo → LUXeye S or D) from its start.</summary>
        internal static ILuxEyeController DemoController(AppType flavour = AppType.Admin, bool dali = true)
        {
            var list = DeviceList(flavour);
            list.GoInDemoModeCommand.Execute(null);
            AppHarness.Idle();
            var select = (SelectEsmxTypeViewModel)AppHarness.Top;
            (dali ? select.SelectLeDDeviceCommand : select.SelectLeSDeviceCommand).Execute(null);
            var manager = Mvx.Resolve<ILuxEyeControllerManager>();
            Until(() => manager.ActiveController?.State == ControllerState.Demo);
            AppHarness.Idle();
            return manager.ActiveController;
        }

        /// <summary>
        /// The app connected, with the device's password, to a device of the radio ("Hall", DALI, or
        /// "Office", switch), from its start: Online.
        /// </summary>
        internal static ILuxEyeController OnlineController(SimulatedRadio radio, AppType flavour = AppType.Admin, string name = "Hall")
        {
            var list = DeviceList(flavour, radio);
            AppHarness.Dialogs.Enqueue(flavour == AppType.Admin ? DeviceMock.AdminPassword : DeviceMock.UserPassword);
            list.Devices.First(d => d.Name == name).ToggleConnectionCommand.Execute(null);
            var manager = Mvx.Resolve<ILuxEyeControllerManager>();
            Until(() => manager.ActiveController?.State == ControllerState.Online);
            AppHarness.Idle();
            return manager.ActiveController;
        }

        /// <summary>Reads from a device off the main thread (the main loop is not running meanwhile).</summary>
        internal static T Read<T>(Func<Task<T>> read) => Task.Run(read).Result;

        private static System.Collections.Generic.IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }
    }
}
