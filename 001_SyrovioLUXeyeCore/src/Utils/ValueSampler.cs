/*
 * Sends values to an asynchronous setter one write at a time, keeping only the newest value that
 * arrives while a write is in progress. Each write opens a resume gate. ResumeWrite closes it, and
 * so does a setter failure or a timeout while waiting for resume. Closing the gate at once sends
 * any value that is still pending.
 */
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Utils
{
    public class ValueSampler<T>
    {
        private readonly int _resumeTimeout;
        private readonly Func<T, CancellationToken, Task> _valueSetter;
        private volatile bool _isWritePending;
        private TaskCompletionSource<bool> _resumeTaskCompletionSource;
        private T _valueToWrite;

        public ValueSampler(Func<T, CancellationToken, Task> valueSetter, int resumeTimeout = 500)
        {
            _valueSetter = valueSetter;
            _resumeTimeout = resumeTimeout;
        }

        public bool IsWritePending
        {
            get { return _isWritePending; }
            private set { _isWritePending = value; }
        }

        /// <summary>
        /// For example, enqueuing 1, 2 and 3 while the gate is open writes 1, then writes 3 after
        /// resume. Value 2 is traced and dropped.
        /// </summary>
        public void EnqueueWrite(T lightValue)
        {
            if (IsWritePending)
            {
                Mvx.Trace("ValueSampler: ignoring old value {0}", this._valueToWrite);
            }
            this._valueToWrite = lightValue;
            IsWritePending = true;
            // The task is not awaited, so EnqueueWrite returns at once.
            TryWriteAsync();
        }

        private async Task TryWriteAsync()
        {
            if (!IsWritePending)
            {
                return;
            }

            // An open gate means the previous write still awaits resume. The value stays pending
            // until InternalResume retries.
            if ((_resumeTaskCompletionSource != null) && !_resumeTaskCompletionSource.Task.IsCompleted)
            {
                return;
            }
            
            var valueToWrite = _valueToWrite;
            IsWritePending = false;
            _resumeTaskCompletionSource = new TaskCompletionSource<bool>();
            try
            {
                await _valueSetter(valueToWrite, CancellationToken.None);

                if (_resumeTaskCompletionSource != null &&
                    !await _resumeTaskCompletionSource.Task.WithTimeout(_resumeTimeout))
                {
                    throw new TimeoutException("Timeout while waiting for resume");
                }
            }
            catch (Exception ex)
            {
                Mvx.Trace("ValueSampler: {0}", ex.Message);
                InternalResume(false);
            }
        }

        private void InternalResume(bool isTimeout)
        {
            if (_resumeTaskCompletionSource != null)
            {
                _resumeTaskCompletionSource.TrySetResult(isTimeout);
                _resumeTaskCompletionSource = null;
            }
            TryWriteAsync();
        }

        public void ResumeWrite()
        {
            InternalResume(true);
        }
    }
}
