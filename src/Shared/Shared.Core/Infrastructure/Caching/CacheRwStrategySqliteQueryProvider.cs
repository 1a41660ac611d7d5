/*
 * Holds the SQL text for the CacheEntry, FilesToDelete and Metadata tables as static readonly
 * strings, grouped by table. A ? marks a positional parameter bound when the statement runs. A {0}
 * marks text that has to be filled in with string.Format before the statement is usable.
 */
namespace Shared.Core.Infrastructure.Caching
{
    internal sealed class CacheRwStrategySqliteQueryProvider
    {
        public struct CacheSqliteQueries
        {
            /// <summary>
            /// Column order matters. InsertQuery lists no column names, so its 15 placeholders bind
            /// in this order, from key_string through data; adding or moving a column means
            /// changing InsertQuery to match.
            /// </summary>
            public static readonly string CreateTableQuery = "CREATE TABLE IF NOT EXISTS CacheEntry (key_string TEXT PRIMARY KEY, size INTEGER, do_not_purge_count INTEGER, is_prefetch INTEGER, is_image INTEGER, image_file_name TEXT, original_uri TEXT, etag TEXT, response_id TEXT, creation_time INTEGER, last_accessed_time INTEGER, expiry_time INTEGER, update_time INTEGER, server_last_modified_time INTEGER, data BLOB)";

            public static readonly string ReadQuery = "SELECT * FROM CacheEntry WHERE key_string = ?";

            public static readonly string ReadAllQuery = "SELECT * FROM CacheEntry";

            /// <summary>
            /// Because key_string is the primary key, inserting a row with an existing key replaces
            /// the old row.
            /// </summary>
            public static readonly string InsertQuery = "INSERT OR REPLACE INTO CacheEntry VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            public static readonly string DeleteQuery = "DELETE FROM CacheEntry WHERE key_string = ?";

            /// <summary>
            /// {0} must be filled with a comma-separated list of keys or placeholders before the
            /// statement runs.
            /// </summary>
            public static readonly string DeleteBunchQuery = "DELETE FROM CacheEntry WHERE key_string IN ({0})";

            public static readonly string DeleteAllQuery = "DELETE FROM CacheEntry";

            public static readonly string UpdateLastAccessTimeQuery = "UPDATE CacheEntry SET last_accessed_time = ? WHERE key_string = ?";

            public static readonly string MakeItCurrentQuery = "UPDATE CacheEntry SET last_accessed_time = ?, expiry_time = ?, update_time = ?, server_last_modified_time = ?, etag = ? WHERE key_string = ?";

            /// <summary>
            /// SUM over an empty table yields NULL rather than 0, so a reader of cacheTotalSize has
            /// to allow for that.
            /// </summary>
            public static readonly string GetTotalSizeQuery = "SELECT SUM(size) AS cacheTotalSize FROM CacheEntry";

            public static readonly string IncrementDoNotPurgeCountQuery = "UPDATE CacheEntry SET do_not_purge_count = (do_not_purge_count + 1) WHERE key_string = ?";

            /// <summary>
            /// The SQL sets no lower bound, so the count can go below zero.
            /// </summary>
            public static readonly string DecrementDoNotPurgeCountQuery = "UPDATE CacheEntry SET do_not_purge_count = (do_not_purge_count - 1) WHERE key_string = ?";

            /// <summary>
            /// int.MaxValue is appended as the literal 2147483647, so rows at exactly that value
            /// are left as they are.
            /// </summary>
            public static readonly string ResetDoNotPurgeCountAllQuery = "UPDATE CacheEntry SET do_not_purge_count = 0 WHERE do_not_purge_count < " + int.MaxValue;
        }

        public struct ToBeDeletedFilesSqliteQueries
        {
            public static readonly string CreateTableQuery = "CREATE TABLE IF NOT EXISTS FilesToDelete (file_path TEXT)";

            public static readonly string ReadAllQuery = "SELECT * FROM FilesToDelete";

            public static readonly string InsertQuery = "INSERT OR REPLACE INTO FilesToDelete VALUES (?)";

            /// <summary>
            /// {0} expects one or more parenthesized rows, for example (?), (?) for two paths.
            /// </summary>
            public static readonly string InsertBunchQuery = "INSERT OR REPLACE INTO FilesToDelete VALUES {0}";

            public static readonly string DeleteQuery = "DELETE FROM FilesToDelete WHERE file_path = ?";

            public static readonly string DeleteBunchQuery = "DELETE FROM FilesToDelete WHERE file_path IN ({0})";

            public static readonly string DeleteAllQuery = "DELETE FROM FilesToDelete";
        }

        public struct MetaDataSqliteQueries
        {
            /// <summary>
            /// Key and value are both text; custom_key is unique as the primary key.
            /// </summary>
            public static readonly string CreateTableQuery = "CREATE TABLE IF NOT EXISTS Metadata (custom_key TEXT PRIMARY KEY, custom_value TEXT)";
        }
    }
}
