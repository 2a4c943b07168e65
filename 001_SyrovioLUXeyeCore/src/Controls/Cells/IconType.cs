/*
 * Three icon sizes, declared from small to big, with SmallIcon as the default.
 */
namespace Syrovio.LUXeye.Core.Controls.Cells
{
    public enum IconType
    {
        SmallIcon, MediumIcon, BigIcon
    }
}
