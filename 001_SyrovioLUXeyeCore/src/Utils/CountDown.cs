/*
 * Runs a once-per-second countdown against a wall-clock deadline. Each pass reports the remaining
 * time to the tick callback, and once the deadline has passed it fires the elapsed callback and
 * stops. EndTimePoint is compared with DateTime.Now turned into a TimeSpan of ticks since
 * DateTime.MinValue, so a deadline has to be built on that same local-time scale. Both Start
 * overloads loop on one shared running flag that Stop clears. The cancellable overload also runs
 * its loop on the thread pool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Utils
{
    public class CountDown
    {
        private readonly Action<TimeSpan> _onTick;
        private readonly Action _onTimerElapsed;
        private bool _isRunning;
        public TimeSpan EndTimePoint { get; set; }

        public CountDown(TimeSpan endTimePoint, Action<TimeSpan> onTick, Action onTimerElapsed)
        {
            _onTick = onTick;
            _onTimerElapsed = onTimerElapsed;
            EndTimePoint = endTimePoint;
        }

        public async Task Start()
        {
            _isRunning = true;

            while (_isRunning)
            {
                // On the pass where the deadline has gone by, timeLeft is negative, and the tick
                // callback receives it before the elapsed callback runs.
                var currentTicks = TimeSpan.FromTicks(DateTime.Now.Ticks);
                var timeLeft = EndTimePoint - currentTicks;

                _onTick?.Invoke(timeLeft);

                if (currentTicks > EndTimePoint)
                {
                    _onTimerElapsed?.Invoke();

                    Stop();
                }

                // Stop only clears the flag, so the loop leaves after this one-second wait rather
                // than at once.
                await Task.Delay(1000);
            }
        }

        public async Task Start(CancellationToken token)
        {
            await Task.Run(async () =>
            {
                _isRunning = true;

                while (_isRunning)
                {
                    // The token is checked once per pass, and the delay below does not take it, so
                    // a cancellation can take up to a second to surface as an
                    // OperationCanceledException from the awaited task.
                    token.ThrowIfCancellationRequested();

                    var currentTicks = TimeSpan.FromTicks(DateTime.Now.Ticks);
                    var timeLeft = EndTimePoint - currentTicks;

                    _onTick?.Invoke(timeLeft);

                    if (currentTicks > EndTimePoint)
                    {
                        _onTimerElapsed?.Invoke();

                        Stop();
                    }

                    await Task.Delay(1000);
                }

                await Task.Delay(500);
            }, token);
        }

        public void Stop()
        {
            _isRunning = false;
        }
    }
}
