namespace Shared.Core.Infrastructure.Extensions
{
    using System.Threading;

	/// <summary>
	/// Adding cancellation token related extensions for CancellationTokenSource objects
	/// </summary>
    public static class CancellationTokenSourceExtensions
    {
        /// <summary>
        /// Cancels and dispose the specified cancellation token source.
        /// </summary>
        /// <param name="cancellationTokenSource">The cancellation taken source.</param>
        public static void CancelAndDispose(this CancellationTokenSource cancellationTokenSource)
        {
            // A null source is ignored, so a field that was never assigned can be passed without a
            // check.
            if (cancellationTokenSource != null)
            {
                // Cancel must come before Dispose, because cancelling an already disposed source
                // throws ObjectDisposedException.
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }
        }
    }
}
