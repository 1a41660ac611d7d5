using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Interface to manage the lifecycle of Cache.
    /// Unlike a Factory, the manager manages one more more cache objects.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// Initializes the cache modules.
        /// </summary>
        /// <returns></returns>
        Task<ICache> InitializeCacheAsync();

        /// <summary>
        /// Gets the cache.
        /// </summary>
        /// <returns></returns>
        ICache GetCache();

        /// <summary>
        /// Gets the cache asychronously.
        /// </summary>
        /// <returns></returns>
        Task<ICache> GetCacheAsync();
    }
}
