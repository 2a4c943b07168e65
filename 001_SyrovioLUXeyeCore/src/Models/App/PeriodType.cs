/*
 * Three period choices; All is zero and so is the default value.
 */
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Models.App
{
    public enum PeriodType
    {
        All,
        Day,
        Period
    }
}
