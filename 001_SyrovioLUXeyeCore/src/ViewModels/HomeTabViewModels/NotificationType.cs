/*
 * Kinds of home tab notification, numbered 0 to 4 in the order declared.
 */
namespace Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels
{
    public enum NotificationType
    {
        DeviceError, PirTestMode, SoftwareUpdate,
        FirmwareUpdate, PresentationMode
    }
}
