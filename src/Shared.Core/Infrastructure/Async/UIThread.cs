using System.Threading;

namespace Shared.Core.Infrastructure.Async
{
    /// <summary>
    /// Holds the synchronization context of the app's UI thread.
    /// </summary>
    public static class UIThread
    {
        /// <summary>
        /// Gets or sets the UI thread's synchronization context, set when the application starts.
        /// </summary>
        public static SynchronizationContext SynchronizationContext { get; set; }
    }
}
