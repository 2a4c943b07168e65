/*
 * Platform checks for location service state and for GPS and Bluetooth authorization, plus a
 * switch to keep the device awake.
 */
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ISystemUtils
    {
        void PreventDeviceSleep(bool shouldPrevent);

        bool IsLocationServiceDisabled();

        bool IsGpsAuthorizationGranted();

        bool IsBluetoothAuthorizationGranted();
    }
}
