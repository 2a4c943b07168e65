/*
 * A parameterless void delegate type that carries no sender or event data.
 */
namespace Syrovio.LUXeye.Core.Controls
{
    public delegate void CurrentPageChangedEventHandler();
}
