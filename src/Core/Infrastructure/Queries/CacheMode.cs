/*
 * Lists where a query result can be cached; NotCached is the default value.
 */
namespace Shared.Core.Infrastructure.Queries 
{
    public enum CacheMode 
    {
        NotCached,
        Disk,
        Memory
    }
}
