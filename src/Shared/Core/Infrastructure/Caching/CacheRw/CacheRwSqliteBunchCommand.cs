/*
 * Wraps cache-table writes as command objects: each constructor fills the inherited myObject,
 * myTableType and myParams fields, and Execute runs the statement on a given SQLiteConnection. The
 * bunch commands split a key or file-name list into blocks and splice a placeholder list into a
 * query from CacheRwStrategySqliteQueryProvider. The single-entry commands bind a key or a fixed
 * parameter array to one query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Shared.Core.Infrastructure.Sqlite;
using SQLite;

namespace Shared.Core.Infrastructure.Caching
{
    internal abstract class CacheRwSqliteBunchCommand<T> : SqliteCommandBase
	{
        /// <summary>
        /// The key list is copied into an array here, so later edits to the caller's list do not
        /// change what Execute binds; T only selects the table type.
        /// </summary>
        public CacheRwSqliteBunchCommand(List<string> cacheKeyList) : base()
        {
            myObject = null;
            myTableType = typeof(T);
            myParams = cacheKeyList.ToArray();
        }

        /// <summary>
        /// Runs the format string once per block of at most 999 keys, binding that block's keys in
        /// order; an empty key list yields no blocks and runs no statement.
        /// </summary>
        protected void Execute(SQLiteConnection conn, string deleteCommand, string param)
        {
            int count = 0;
            int maxBlockSize = 999; // Current limit on variables in sqlite
            // The counter rises once per key, so 2500 keys fall into groups 0, 1 and 2 holding
            // 999, 999 and 502 keys; count is local, so each call restarts at zero.
            var blocks = this.myParams.GroupBy(a => count++ / maxBlockSize).Select(x => x.ToArray()).ToList();
            foreach(var block in blocks)
            {
                var stringBuilder = new StringBuilder ();
                // Joins one placeholder per key with commas, for example "?, ?, ?" for three keys
                // with "?", or "(?), (?)" for two keys with "(?)".
                for (int i = 0; i < block.Length; i++) 
                {
                    stringBuilder.Append(param);
                    if (i < (block.Length -1))
                    {
                        stringBuilder.Append(", ");
                    }
                }

                // Invariant culture keeps the query text independent of the device locale; the
                // scalar result of the next call is discarded.
                var query = string.Format (CultureInfo.InvariantCulture, deleteCommand, stringBuilder.ToString());
                conn.ExecuteScalar<int> (query, block);
            }
        }

        /// <summary>
        ///  Execute command
        /// </summary>
        /// <param name="conn"></param>
        public override abstract void Execute(SQLiteConnection conn);
    }

    internal class CacheRwSqliteDeleteBunchCacheEntry : CacheRwSqliteBunchCommand<CacheEntry>
    {
        public CacheRwSqliteDeleteBunchCacheEntry(List<string> cacheKeyList) : base (cacheKeyList)
        {
        }

        public override void Execute(SQLiteConnection conn)
        {
            // Each key becomes a bare "?" inside the delete query's placeholder list.
            this.Execute(conn, CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.DeleteBunchQuery, "?");
        }
    }

	internal class CacheRwSqliteMakeItCurrentCacheEntry: SqliteCommandBase
	{
		/// <summary>
		/// initializes a CacheRwSqliteMakeItCurrentCacheEntry
		/// </summary>
		/// <param name="entry">a CacheEntry which should be updated</param>
		public CacheRwSqliteMakeItCurrentCacheEntry(CacheEntry entry): base()
		{
			myObject = entry;
			myTableType = typeof(CacheEntry);
            // This order must match the placeholders of MakeItCurrentQuery, with the key last;
            // ETag is read through the property, so an empty tag is bound as null.
            myParams = new object[] { entry.LastAccessedTime, entry.ExpiryTime, entry.UpdateTimeSql, entry.ServerLastModifiedTimeSql, entry.ETag, entry.KeyString }; 
		}

		/// <summary>
		/// Execute command
		/// </summary>
		/// <param name="conn"></param>
		public override void Execute(SQLiteConnection conn)
		{
			conn.ExecuteScalar<int>(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.MakeItCurrentQuery, myParams);
		}
	}

	internal class CacheRwSqliteIncrementDoNotPurgeCountCacheEntry: SqliteCommandBase
	{
		/// <summary>
		/// initializes a CacheRwSqliteIncrementDoNotPurgeCountCacheEntry
		/// </summary>
		/// <param name="keyString">the key of the CacheEntry which should be updated</param>
		public CacheRwSqliteIncrementDoNotPurgeCountCacheEntry(string keyString): base()
		{
			myObject = keyString;
			myTableType = typeof(CacheEntry);
			myParams = null;
		}

		/// <summary>
		/// Execute command
		/// </summary>
		/// <param name="conn"></param>
		public override void Execute(SQLiteConnection conn)
		{
			// The key itself is the only bound value; myParams stays null for this command.
			conn.ExecuteScalar<int>(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.IncrementDoNotPurgeCountQuery, myObject);
		}
	}

	internal class CacheRwSqliteDecrementDoNotPurgeCountCacheEntry : SqliteCommandBase
	{
		/// <summary>
		/// initializes a CacheRwSqliteDecrementDoNotPurgeCountCacheEntry
		/// </summary>
		/// <param name="keyString">the key of the CacheEntry which should be updated</param>
		public CacheRwSqliteDecrementDoNotPurgeCountCacheEntry(string keyString): base()
		{
			myObject = keyString;
			myTableType = typeof(CacheEntry);
			myParams = null;
		}

		/// <summary>
		/// Execute command
		/// </summary>
		/// <param name="conn"></param>
		public override void Execute(SQLiteConnection conn)
		{
			conn.ExecuteScalar<int>(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.DecrementDoNotPurgeCountQuery, myObject);
		}
	}

    internal class CacheRwSqliteUpdateLastAccessTimeCacheEntry : SqliteCommandBase
    {
        /// <summary>
        /// initializes a CacheRwSqliteUpdateLastAccessTimeCacheEntry
        /// </summary>
        /// <param name="keyString">the key of the CacheEntry which should be updated</param>
        /// <param name="now">the new last access time</param>
        public CacheRwSqliteUpdateLastAccessTimeCacheEntry(string keyString, DateTimeOffset now) : base()
        {
            myObject = keyString;
            myTableType = typeof(CacheEntry);
            // Binds the time as UTC ticks, the same form the LastAccessed property reads back,
            // followed by the key.
            myParams = new object[] { now.UtcTicks, keyString };
        }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="conn"></param>
        public override void Execute(SQLiteConnection conn)
        {
            conn.ExecuteScalar<int>(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.UpdateLastAccessTimeQuery, myParams);
        }
    }

    internal class CacheRwSqliteDeleteBunchFilesToDelete : CacheRwSqliteBunchCommand<CacheRwStrategySqlite.FileToDelete>
    {
        public CacheRwSqliteDeleteBunchFilesToDelete(List<string> fileList) : base(fileList)
        {
        }

        public override void Execute(SQLiteConnection conn)
        {
            this.Execute(conn, CacheRwStrategySqliteQueryProvider.ToBeDeletedFilesSqliteQueries.DeleteBunchQuery, "?");
        }
    }

    internal class CacheRwSqliteAddOrUpdateBunchFilesToDelete : CacheRwSqliteBunchCommand<CacheRwStrategySqlite.FileToDelete>
    {
        public CacheRwSqliteAddOrUpdateBunchFilesToDelete(List<string> fileList) : base (fileList)
        {
        }

        public override void Execute(SQLiteConnection conn)
        {
            // Each file name gets its own parenthesized "(?)" group in the insert query.
            this.Execute(conn, CacheRwStrategySqliteQueryProvider.ToBeDeletedFilesSqliteQueries.InsertBunchQuery, "(?)");
        }
    }
}
