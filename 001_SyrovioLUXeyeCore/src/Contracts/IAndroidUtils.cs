/*
 * Platform hook that lets shared code close the running app.
 */
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IAndroidUtils
    {
        void CloseApp();
    }
}
