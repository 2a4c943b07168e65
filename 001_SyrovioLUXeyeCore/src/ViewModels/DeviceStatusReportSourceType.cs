/*
 * Source of a device status report: FromProject is 0 and FromDevices is 1.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public enum DeviceStatusReportSourceType
    {
        FromProject = 0,
        FromDevices = 1
    }
}
