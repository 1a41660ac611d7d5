/*
 * Creates a new SQLite connection per request, defaulting to read-write with create, storing
 * DateTime values as ticks and logging SQL at Verbose level when tracing is on.
 */
using SQLite;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Sqlite
{
    public sealed class SqlitePlatformStrategy : ISqlitePlatformStrategy
    {
        /// <summary>
        /// Read when each connection is created; changing it does not affect connections already
        /// open.
        /// </summary>
        public static bool EnableTrace { get; set; }

        public SQLiteConnection GetConnection(string dbPath, SQLiteOpenFlags openFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create)
        {
            return
                new SQLiteConnection(dbPath, openFlags, storeDateTimeAsTicks: true)
                {
                    Trace = EnableTrace,
                    Tracer = (message) => Logger.Instance.LogMessage("SQLite", LoggingLevel.Verbose, message)
                };
        }
    }
}
