/*
 * Runs BLE work strictly one item at a time. Each public enqueue wraps a task factory in a command
 * and returns that command's completion-source task right away. The private TryExecute loop then
 * dequeues and starts the commands in order. A lock-guarded busy flag lets only one loop pass run;
 * commands enqueued while another is in flight wait in the queue and are picked up when the pass
 * calls itself again. Each running command is raced against a timeout, and a command that overruns
 * has its caller's task faulted.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Extensions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Services
{
    public class CommandQueue : ICommandQueue
    {
        /// <summary>
        /// Guards only _isBusy; the queue is a concurrent collection and is not locked.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ConcurrentQueue<IBleCommand> _queue = new ConcurrentQueue<IBleCommand>();
        private bool _enableGlobalTimeout;
        private int _globalTimeout;
        /// <summary>
        /// Stays true across the await in TryExecute, so a pass started by another enqueue returns
        /// at once instead of running a second command in parallel.
        /// </summary>
        private bool _isBusy;
        private bool _shouldInvokeOnMainThread;

        public CommandQueue(bool enableGlobalTimeout = false, int globalTimeout = 5000,
            bool shouldInvokeOnMainThread = true)
        {
            _enableGlobalTimeout = enableGlobalTimeout;
            _globalTimeout = globalTimeout;
            _shouldInvokeOnMainThread = shouldInvokeOnMainThread;
        }

        public void EnableGlobalTimeout(bool enable = false, int globalTimeout = 5000)
        {
            _enableGlobalTimeout = enable;
            _globalTimeout = globalTimeout;
        }

        public void InvokeOnMainThread(bool shouldInvokeOnMainThread = true)
        {
            _shouldInvokeOnMainThread = shouldInvokeOnMainThread;
        }

        /// <summary>
        /// Covers only commands still waiting in the queue at the moment of the call; a command
        /// already dequeued and running is not part of the returned task.
        /// </summary>
        public Task AwaitAll()
        {
            return Task.WhenAll(_queue.Select(q => q.Task));
        }

        /// <summary>
        /// The caller gets the completion-source task, not the factory's task. It completes only
        /// after the queue has started the factory and the factory has finished, or it faults on
        /// timeout.
        /// </summary>
        public Task EnqueueCommand(Func<Task> taskConstructor, string name = "",
            int commandTimeout = 5000)
        {
            var command = new BleCommand(taskConstructor, name, commandTimeout);

            EnqueueCommand(command);

            return command.TypedTask;
        }

        public Task<T> EnqueueCommand<T>(Func<Task<T>> taskConstructor, string name = "",
            int commandTimeout = 5000)
        {
            var command = new BleCommand<T>(taskConstructor, name, commandTimeout);

            EnqueueCommand(command);

            return command.TypedTask;
        }

        private void EnqueueCommand(IBleCommand command)
        {
            _queue.Enqueue(command);
            Mvx.Trace($" ---- >> Queue count: {_queue.Count}");
            TryExecute();
        }

        /// <summary>
        /// Declared async void, so enqueuing never waits. Each pass runs at most one command and
        /// then calls itself again; the chain ends on the first pass that dequeues nothing while
        /// the queue is empty.
        /// </summary>
        private async void TryExecute(bool isContinue = false)
        {
            lock (_lock)
            {
                if (_isBusy) return;
                _isBusy = true;
            }

            IBleCommand command = null;

            if (_queue.TryDequeue(out command))
            {
                // Every command, including the first after an idle queue, is marshalled to the
                // main thread when main-thread invocation is enabled.
                command.Execute(_shouldInvokeOnMainThread);

                // An enabled global timeout replaces the command's own value: with a global
                // timeout of 5000 and a command timeout of 10000, the wait is 5000 ms.
                var commandTimeoutMillisec = _enableGlobalTimeout ? _globalTimeout : command.CommandTimeout;

                var success = await command.Task.WithTimeout(commandTimeoutMillisec);

                if (!success)
                {
                    // Faults the caller's task. If the factory finishes later, its TrySetResult
                    // finds the source already completed and has no effect.
                    command.Cancel();
                    Mvx.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Warning, "Command time-out {0}", command.Name);
                }
            }

            lock (_lock)
            {
                // Cleared before recursing; otherwise the next pass would find the queue busy and
                // return.
                _isBusy = false;
            }
            if (command != null ||  _queue.Any())
                TryExecute(true);
        }

        #region Internal Types

        public interface IBleCommand
        {
            Task Task { get; }
            string Name { get; }
            int CommandTimeout { get; }

            void Execute(bool shouldInvokeOnMainThread);
            void Cancel();
        }

        /// <summary>
        /// Adapts a result-less factory to the generic command by returning true once the factory
        /// finishes; callers see only a plain Task.
        /// </summary>
        private class BleCommand : BleCommand<bool>
        {
            public BleCommand(Func<Task> taskConstructor, string name, int commandTimeout) : base(
                taskConstructor: async () =>
                {
                    await taskConstructor();
                    return true;
                }, name: name,
                commandTimeout: commandTimeout)
            { }
        }

        private class BleCommand<T> : IBleCommand
        {
            private readonly TaskCompletionSource<T> _taskCompletionSource = new TaskCompletionSource<T>();
            private readonly Func<Task<T>> _taskConstructor;

            public BleCommand(Func<Task<T>> taskConstructor, string name, int commandTimeout)
            {
                _taskConstructor = taskConstructor;
                CommandTimeout = commandTimeout;
                Name = name;
            }

            public int CommandTimeout { get; private set; }
            public Task Task => TypedTask;
            public Task<T> TypedTask => _taskCompletionSource.Task;
            public string Name { get; }

            public void Execute(bool shouldInvokeOnMainThread)
            {
                if (shouldInvokeOnMainThread)
                {
                    Device.BeginInvokeOnMainThread(InternalExecute);
                }
                else
                {
                    InternalExecute();
                }
            }

            /// <summary>
            /// Exceptions, including any thrown synchronously by the factory, are caught here and
            /// passed to the completion source, so they never escape the async void method.
            /// </summary>
            private async void InternalExecute()
            {
                try
                {
                    Mvx.Trace("Begin invoke {0}", Name);

                    var result = await _taskConstructor();

                    Mvx.Trace("End invoke {0} SUCCESS", Name);

                    _taskCompletionSource.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    _taskCompletionSource.TrySetException(ex);
                    Mvx.Trace("End invoke {0} with ex: #{1}#. ERROR", Name, ex.Message);
                }
            }

            public void Cancel()
            {
                var ex = new TimeoutException($"Queue Command Timeout: {Name}");
                ex.Data["Command"] = Name;

                _taskCompletionSource.TrySetException(ex);
            }
        }

        #endregion
    }
}
