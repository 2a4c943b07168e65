/*
 * Report source values, FromProject as 0 and FromDevices as 1.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public enum ReportSourceType
    {
        FromProject = 0,
        FromDevices = 1
    }
}
