/*
 * Cache-layer name for the keyed delete command; the key string goes straight to
 * SqliteDeleteCommand.
 */
using Shared.Core.Infrastructure.Sqlite;

namespace Shared.Core.Infrastructure.Caching
{
    internal class CacheRwSqliteDeleteCommand<T> : SqliteDeleteCommand<T>
    {
        public CacheRwSqliteDeleteCommand(string keyString) : base(keyString)
        {
            
        }
    }
}
