/*
 * Tracks device errors by ErrorIndex: the current list, whether each one is present or muted, and
 * async muting on or off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IDeviceErrorService
    {
        List<ErrorIndex> Errors { get; }

        Task MuteErrorAsync(ErrorIndex error, bool state);

        bool IsErrorMuted(ErrorIndex error);

        bool IsErrorPresent(ErrorIndex daliUartShortcut);
    }
}
