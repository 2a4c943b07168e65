/*
 * Three step states; Closed is zero and therefore the default.
 */
namespace Syrovio.LUXeye.Core.Controls
{
    public enum StepState
    {
        Closed,
        Opened,
        Hidden
    }
}
