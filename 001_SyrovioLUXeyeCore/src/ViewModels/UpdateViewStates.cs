/*
 * Update view states, numbered from 0 for FirmwareInfo to 4 for Offline.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    internal enum UpdateViewStates
    {
        FirmwareInfo, InProgress, FinishedUpdating, Broken, Offline
    }
}
