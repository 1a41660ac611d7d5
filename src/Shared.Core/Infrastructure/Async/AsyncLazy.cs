using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Async
{
    /// <summary>
    /// Starts an asynchronous operation the first time it is asked for, and hands the same task to every caller.
    /// </summary>
    public sealed class AsyncLazy
    {
        private readonly Lazy<Task> lazy;

        public AsyncLazy(Func<Task> factory)
        {
            lazy = new Lazy<Task>(() => Task.Run(factory));
        }

        /// <summary>
        /// Gets the task of the operation, starting it on first use.
        /// </summary>
        public Task AsTask => lazy.Value;
    }
}
