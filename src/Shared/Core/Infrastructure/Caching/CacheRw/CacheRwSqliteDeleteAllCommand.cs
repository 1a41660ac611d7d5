/*
 * Cache-layer name for the generic delete-all command; it adds no behavior of its own.
 */
using Shared.Core.Infrastructure.Sqlite;

namespace Shared.Core.Infrastructure.Caching
{
    internal class CacheRwSqliteDeleteAllCommand<T> : SqliteDeleteAllCommand<T>
    {
        public CacheRwSqliteDeleteAllCommand() : base()
        {
            
        }
    }
}
