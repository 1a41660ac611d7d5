using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Infrastructure.Timer
{
    /// <summary>
    /// Represents a task that fires off at some scheduled interval
    /// </summary>
    public sealed class PclTimer : IDisposable
    {
        /// <summary>
        /// Incremented on each Start. A loop exits once this differs from the value it started
        /// with, so Stop followed by Start within one interval does not leave two loops ticking.
        /// </summary>
        private volatile int generation;

        public PclTimer(TimeSpan interval, Func<bool> tick = null, bool runOnce = false)
        {
            Interval = interval;
            Tick = tick;
            RunOnce = runOnce;
        }

        public bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// Timer tick occurs each time an interval passes while the timer is running
        /// </summary>
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// Callback on ticking; return true to continue timer, false to stop it
        /// </summary>
        public Func<bool> Tick { get; private set; }

        /// <summary>
        /// If true, then tick action will only be executed once
        /// </summary>
        public bool RunOnce { get; private set; }

        /// <summary>
        /// Event raised when timer stopped
        /// </summary>
        public Action Stopped
        {
            get;
            set;
        }

        /// <summary>
        /// Event raised when timer started
        /// </summary>
        public Action Started
        {
            get;
            set;
        }

        /// <summary>
        /// Start Timer Execution
        /// </summary>
        public PclTimer Start()
        {
            // Start while already running does nothing. It returns this for chaining.
            if (!IsRunning)
            {
                IsRunning = true;
                generation++;
                Started?.Invoke();
                // The loop is not awaited. Its faults are logged rather than thrown to the caller.
                RunTimer().LogAndContinueOnFaulted();
            }

            return this;
        }

        /// <summary>
        /// Stop Timer Execution
        /// </summary>
        public void Stop()
        {
            // Raises Stopped on every call, even when the timer was already stopped.
            this.IsRunning = false;
            Stopped?.Invoke();
        }

        private async Task RunTimer()
        {
            var startGeneration = generation;
            // The first tick comes after one full Interval, not at start.
            while (IsRunning && startGeneration == generation)
            {
                await Task.Delay(this.Interval).ConfigureAwait(false);
                // Re-checked after the delay because Stop or a restart may have happened while
                // waiting.
                if (this.IsRunning && startGeneration == generation)
                {
                    // A null Tick counts as true, so the timer keeps running unless RunOnce is
                    // set.
                    if (!(this.Tick?.Invoke() ?? true) || RunOnce)
                    {
                        Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the callbacks without raising Stopped. A pending delay still completes, but the
        /// loop then exits because IsRunning is false.
        /// </summary>
        public void Dispose()
        {
            IsRunning = false;
            Tick = null;
            Started = null;
            Stopped = null;
        }
    }
}
