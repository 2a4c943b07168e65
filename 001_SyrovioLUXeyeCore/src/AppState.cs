using System.Linq;
using Prism.Events;

namespace Syrovio.LUXeye.Core
{
    /// <summary>
    /// Tells whether code runs after the app resumed or went to sleep.
    /// </summary>
    public enum AppState
    {
        /// <summary>
        /// Execution from OnResume
        /// </summary>
        Resumed,

        /// <summary>
        /// Execution from OnSleep
        /// </summary>
        Suspended,

        /// <summary>
        /// The Android activity paused: the same state as Suspended
        /// </summary>
        InBackground = Suspended,

        /// <summary>
        /// The Android activity resumed: the same state as Resumed
        /// </summary>
        InForeground = Resumed
    }
}
