// Stand-in for Android's main looper (the UI thread's message queue): posted work and timers run
// one by one, in order, on the thread that attached the loop; the launcher and tests run the queue
// until it is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
    public static class MainLoop
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly List<KeyValuePair<long, Action>> Timers = new List<KeyValuePair<long, Action>>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static SynchronizationContext Context;

        public static Thread Thread { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>
        /// Makes the calling thread the main thread: posted work runs there, and awaits started
        /// there come back to it. Work and timers left by an earlier run are dropped: this is a
        /// new process.
        /// </summary>
        public static void Attach()
        {
            lock (Gate)
            {
                Queue.Clear();
                Timers.Clear();
            }
            Thread = Thread.CurrentThread;
            Context = new MainLoopSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        public static void PostDelayed(TimeSpan delay, Action action)
        {
            lock (Gate)
            {
                Timers.Add(new KeyValuePair<long, Action>(Clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds, action));
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>
        /// Runs queued work and due timers on the calling (main) thread until nothing has arrived
        /// for <paramref name="quiet"/> (work still running elsewhere may post back meanwhile), or
        /// until <paramref name="limit"/> has passed. An exception from the work ends the run, as
        /// it would end the app.
        /// </summary>
        public static void RunUntilIdle(TimeSpan? quiet = null, TimeSpan? limit = null)
        {
            var quietMs = (long)(quiet ?? TimeSpan.FromMilliseconds(500)).TotalMilliseconds;
            var end = Clock.ElapsedMilliseconds + (long)(limit ?? TimeSpan.FromSeconds(60)).TotalMilliseconds;
            var lastWork = Clock.ElapsedMilliseconds;
            while (Clock.ElapsedMilliseconds < end)
            {
                Action next = null;
                lock (Gate)
                {
                    var now = Clock.ElapsedMilliseconds;
                    MoveDueTimers(now);
                    if (Queue.Count > 0)
                    {
                        next = Queue.Dequeue();
                    }
                    else
                    {
                        if (now - lastWork >= quietMs)
                            return;
                        var wait = lastWork + quietMs - now;
                        foreach (var timer in Timers)
                            wait = Math.Min(wait, Math.Max(0, timer.Key - now));
                        Monitor.Wait(Gate, TimeSpan.FromMilliseconds(Math.Max(1, wait)));
                    }
                }
                if (next != null)
                {
                    next();
                    lastWork = Clock.ElapsedMilliseconds;
                }
            }
        }

        static void MoveDueTimers(long now)
        {
            for (var i = 0; i < Timers.Count; i++)
            {
                if (Timers[i].Key > now)
                    continue;
                Queue.Enqueue(Timers[i].Value);
                Timers.RemoveAt(i--);
            }
        }

        sealed class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // An await of an earlier run comes back to that run's context: that process is
                // gone, so its work is dropped.
                if (this != Context)
                    return;
                MainLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    MainLoop.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
