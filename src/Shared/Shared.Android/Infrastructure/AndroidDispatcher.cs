/*
 * Runs an action on the Android application's synchronization context and returns a task that
 * completes once it has run, or faults with the exception it threw.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Android.Infrastructure
{
    public class AndroidDispatcher : Core.Infrastructure.IDispatcher
    {
        public Task Execute(Action action)
        {
            var completion = new TaskCompletionSource<bool>();
            // Post only queues the callback, so Execute returns before the action runs, even when
            // called on that context's thread.
            global::Android.App.Application.SynchronizationContext.Post(_ =>
            {
                try
                {
                    action();
                    completion.SetResult(true);
                }
                catch (Exception exception)
                {
                    // Passing the exception to the task keeps it from escaping the posted
                    // callback; awaiting callers see it rethrown.
                    completion.SetException(exception);
                }
            }, null);
            return completion.Task;
        }
    }
}
