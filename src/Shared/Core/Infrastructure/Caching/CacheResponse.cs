namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Cache response.
    /// </summary>
    public class CacheResponse
    {
        /// <summary>
        /// The entry.
        /// </summary>
        public CacheEntry Entry;

        /// <summary>
        /// The byte array.
        /// </summary>
        public byte[] ByteArray;

        /// <summary>
        /// The is stale.
        /// </summary>
        public bool IsStale;
    }
}
