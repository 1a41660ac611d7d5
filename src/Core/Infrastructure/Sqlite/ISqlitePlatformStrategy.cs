/*
 * Declares how to get a SQLite connection for a path; the default flags are read-write plus
 * create.
 */
using SQLite;

namespace Shared.Core.Infrastructure.Sqlite 
{
    public interface ISqlitePlatformStrategy
    {
        SQLiteConnection GetConnection(string dbPath, SQLiteOpenFlags openFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
    }
}
