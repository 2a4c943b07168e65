/*
 * Firmware update contract: updating and update-needed flags, the new version, and the list of
 * firmware descriptions. It adds a cancellable transfer that begins or resumes, and a status check
 * returning a float that can be forced.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IImprovedFirmwareUpdateService
    {
        bool IsUpdating { get; }

        bool IsUpdateNeeded { get; }

        System.Version NewVersion { get; }

        List<FirmwareDescription> FirmwareDescriptionList { get; }

        Task BeginOrResumeFirmwareTransferAsync(CancellationToken cancellationToken);

        Task<float> CheckFirmwareUpdateStatusAsync(bool forceUpdate = false);
    }
}
