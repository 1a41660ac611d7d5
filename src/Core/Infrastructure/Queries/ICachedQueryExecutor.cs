namespace Shared.Core.Infrastructure.Queries 
{
    /**
     * A cached query executor process that supports returning a cached response
     */
    public interface ICachedQueryExecutor<in TQuery, TModel> : IQueryExecutor<TQuery, TModel>
        where TModel : class
    {
        /// <summary>
        /// NotCached is the enum's zero value, which an unset backing field yields.
        /// </summary>
        CacheMode CachedResponseMode { get; }
    }
}
