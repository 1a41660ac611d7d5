using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Async
{
    /// <summary>
    /// Shares one running task among all the callers that ask for the same key while it runs.
    /// </summary>
    public static class SingletonTasks
    {
        private static readonly Dictionary<string, Task> runningTasks = new Dictionary<string, Task>();

        /// <summary>
        /// Returns the task running for the key, or starts one with the factory; it is forgotten once it completes.
        /// </summary>
        public static Task<T> GetOrCreate<T>(string key, Func<Task<T>> factory)
        {
            lock (runningTasks)
            {
                if (runningTasks.TryGetValue(key, out var running) && running is Task<T> runningTask)
                {
                    return runningTask;
                }

                var task = RunAndForgetAsync(key, factory);
                if (!task.IsCompleted)
                {
                    runningTasks[key] = task;
                }

                return task;
            }
        }

        private static async Task<T> RunAndForgetAsync<T>(string key, Func<Task<T>> factory)
        {
            try
            {
                return await factory().ConfigureAwait(false);
            }
            finally
            {
                lock (runningTasks)
                {
                    runningTasks.Remove(key);
                }
            }
        }
    }
}
