/*
 * Restart step phases, numbered 0 to 3 from AskToRestart to Reconnected.
 */
namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum RestartStepPhases
    {
        AskToRestart, Restarting, Reconnecting, Reconnected
    }
}
