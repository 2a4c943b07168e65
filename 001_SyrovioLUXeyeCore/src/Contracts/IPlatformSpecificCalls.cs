/*
 * Hands an action to the main thread from shared code.
 */
namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IPlatformSpecificCalls
    {
        void BeginInvokeOnMainThread(System.Action action);
    }
}
