namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Provides an Enum indicating the status of a Download operation
    /// Used by the DownloadProgress class, which is provided downloaders.
    /// </summary>
    public enum DownloadStatusCode
    {
        None = 0,
        /// <summary>
        /// The values skip 1, and CachedEntryNotFound (7) comes after Error (6), so sorting by
        /// value does not follow the order of a download.
        /// </summary>
        CheckingCache = 2,
        CachedEntryFound = 3,
        AttemptingNetworkFetch = 4,
        TransformingData = 5,
        Error = 6,
        CachedEntryNotFound = 7,
        Retrying = 8,
        Suspending = 9,
        Resuming = 10,
        OperationComplete = 11
    }
}
