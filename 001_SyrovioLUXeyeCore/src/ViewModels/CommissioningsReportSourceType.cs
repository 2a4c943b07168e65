/*
 * Report source values; FromDevices and FromCommissionings follow FromProject as 1 and 2.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public enum CommissioningsReportSourceType
    {
        FromProject = 0,
        FromDevices,
        FromCommissionings
    }
}
