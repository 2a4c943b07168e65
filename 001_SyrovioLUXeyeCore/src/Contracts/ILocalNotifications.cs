/*
 * Shows and cancels local notifications by integer id. Show uses id 0 when none is given.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);

        void Cancel(int id);
    }
}
