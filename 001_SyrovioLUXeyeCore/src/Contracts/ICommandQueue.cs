using System;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Runs queued asynchronous commands one after another, each with an optional time limit in
    /// milliseconds.
    /// </summary>
    public interface ICommandQueue
    {
        /// <summary>Awaits execution of all commands that were already queued but not yet executed.</summary>
        /// <remarks>This method does NOT wait for commands that have been queued AFTER its call.</remarks>
        Task AwaitAll();

        /// <summary>Enqueues a command...</summary>
        /// <param name="taskConstructor">... as parameterless action with Task return type.</param>
        /// <param name="name">Name for identification in log messages.</param>
        /// <param name="commandTimeout">Time in milliseconds that the command is allowed to run maximum. If omitted, queue-wide options apply</param>
        /// <returns>The task that can be awaited for command execution</returns>
        Task EnqueueCommand(Func<Task> taskConstructor, string name = "", int commandTimeout = 5000);

        /// <summary>Enqueues a command...</summary>
        /// <param name="taskConstructor">... as parameterless action with Task return type.</param>
        /// <param name="name">Name for identification in log messages.</param>
        /// <param name="commandTimeout">Time in milliseconds that the command is allowed to run maximum. If omitted, queue-wide options apply</param>
        /// <returns>The result of command that can be awaited for execution</returns>
        Task<T> EnqueueCommand<T>(Func<Task<T>> taskConstructor, string name = "", int commandTimeout = 5000);

        /// <summary>Enables the global per command timeout</summary>
        /// <param name="enable">Flag whether busy timeout should be enabled or not</param>
        /// <param name="globalTimeout">timeout in milliseconds</param>
        void EnableGlobalTimeout(bool enable = false, int globalTimeout = 5000);

        /// <summary>Invokes all commands on a Message Pump/Dispatcher</summary>
        /// <param name="shouldInvokeOnMainThread">Flag indicating whether commands shall be invoked on the main thread</param>
        void InvokeOnMainThread(bool shouldInvokeOnMainThread = true);
    }
}
