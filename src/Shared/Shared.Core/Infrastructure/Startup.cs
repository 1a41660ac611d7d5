using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// Provides a means for coordination of multiple tasks for successful completion, from different components, services,
    /// etc. For instance this can be used in order to coordinate customizations to run after configuration and appropriate
    /// services have been initialized and completed.
    /// </summary>
    public sealed class Startup
    {
        /// <summary>
        /// Static, so completion happens once per process. True means Complete was called; false
        /// means the timeout elapsed first.
        /// </summary>
        private static readonly TaskCompletionSource<bool> TaskCompletionSource = new TaskCompletionSource<bool>();
        private static readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        public static event EventHandler? OnCompletion;

        public static bool IsCompleted => TaskCompletionSource.Task.IsCompleted;

        /// <summary>
        /// Each call starts another timer. Whichever timer or Complete call finishes first sets the
        /// result.
        /// </summary>
        public static void Start(TimeSpan timeout)
        {
            _ = Task.Run(
                async () =>
                {
                    try
                    {
                        // Complete cancels this delay; the resulting cancellation exception lands
                        // in the empty catch.
                        await Task.Delay(timeout, CancellationTokenSource.Token);
                        _ = TaskCompletionSource.TrySetResult(false);
                    }
                    catch
                    {
                        // No-op
                    }
                });
        }

        public static void Complete()
        {
            // Cancels the timer only on the call that actually completed the task.
            if (TaskCompletionSource.TrySetResult(true))
            {
                CancellationTokenSource.Cancel();
            }

            // Handlers run on every Complete call and are then cleared, so a handler subscribed
            // later runs only on a later call.
            OnCompletion?.Invoke(null, EventArgs.Empty);
            OnCompletion = null;
        }

        public static Task WaitTask => TaskCompletionSource.Task;
    }
}
