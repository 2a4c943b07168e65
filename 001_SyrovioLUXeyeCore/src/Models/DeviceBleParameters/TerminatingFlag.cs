/*
 * NoMoreData is 0, so a default TerminatingFlag means no further data.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum TerminatingFlag
    {
        NoMoreData,
        MoreDataToRead
    }
}
