namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Kinds of cache purging.
    /// </summary>
    internal enum PurgeType
    {
        /// <summary>
        /// Explicit values keep each purge kind stable if it is stored or compared as a number.
        /// </summary>
        SizeBasedPurging = 0,
        RetentionBasedPurging = 1
    }
}
