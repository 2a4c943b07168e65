/*
 * Keeps the home screen title in step with the connection. When the device is not offline, the
 * title is the device name, falling back to the controller name if that is empty; when it is
 * offline, the generic Home text is used. The title is recomputed on construction, on resume and
 * on every device state change. Resuming also clears the master-detail menu selection, and losing
 * the device stores a connection-lost message before opening the searching screen modally.
 */
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class HomeViewModel : ConnectionBaseViewModel
    {
        public HomeViewModel()
        {
            SetTitle();
        }

        public override void Resumed()
        {
            base.Resumed();
            var masterDetail = Mvx.Resolve<MasterDetailViewModel>();
            if (masterDetail?.SelectedMenuItem != null)
            {
                masterDetail.SelectedMenuItem = null;
            }
            SetTitle();
        }

        protected override void OnDeviceStateChanged(ILuxEyeController controller)
        {
            base.OnDeviceStateChanged(controller);
            SetTitle();
        }

        private void SetTitle()
        {
            // Reads CurrentDeviceInfo and ActiveController only in this branch.
            if (!IsCurrentDeviceOffline)
            {
                var deviceName = CurrentDeviceInfo.NameParam.Value;
                var controllerName = ActiveController.Name;
                Title = string.IsNullOrEmpty(deviceName)
                        ? controllerName
                        : deviceName;
            }
            else
            {
                Title = AppResources.Home;
            }
        }

        protected override void OnDeviceLost(IDevice device)
        {
            base.OnDeviceLost(device);
            // The message is stored in DataContainer before navigation so that the searching
            // screen can pick it up.
            DataContainer.OnConnectionMessage = AppResources.OnConnectionLost;
            this.ShowModalViewModel<SearchingDeviceViewModel>();
        }
    }
}
