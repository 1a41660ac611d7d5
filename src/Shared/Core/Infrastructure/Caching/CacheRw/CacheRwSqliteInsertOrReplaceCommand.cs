/*
 * Cache-layer name for the insert-or-replace command; the entry is passed unchanged to the
 * SqliteInsertOrReplaceCommand constructor.
 */
using Shared.Core.Infrastructure.Sqlite;

namespace Shared.Core.Infrastructure.Caching
{
    internal class CacheRwSqliteInsertOrReplaceCommand<T> : SqliteInsertOrReplaceCommand<T>
    {
        public CacheRwSqliteInsertOrReplaceCommand(T entry) : base(entry)
        {
            
        }
    }
}
