/*
 * Stores cache entries, and a list of file paths awaiting deletion, in a SQLite database at
 * sqliteDbPath. Initialize has to run first: it creates the database file and the CacheEntry,
 * FilesToDelete and Metadata tables, then starts the flush task. Reads open a short-lived
 * read-only connection and return at once. Most writes are wrapped in command objects and handed
 * to the base class's Enqueue instead of touching the database directly. DeleteAll and
 * ToBeDeletedFilesDeleteAll are the exceptions: they run at once on their own read-write
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Sqlite;
using SQLite;

namespace Shared.Core.Infrastructure.Caching
{
    public sealed class CacheRwStrategySqlite : SqliteStrategyBase
    {
        /// <summary>
        /// Forwards the platform connection factory, the database path, and the minimum and maximum
        /// flush timer periods in milliseconds to the base class.
        /// </summary>
        public CacheRwStrategySqlite(ISqlitePlatformStrategy sqlitePlatformStrategy, string dbPath, int flushTimerMinPeriodInMilliseconds, int flushTimerMaxPeriodInMilliseconds) 
            : base(sqlitePlatformStrategy, dbPath, flushTimerMinPeriodInMilliseconds, flushTimerMaxPeriodInMilliseconds)
        {
        }

        /// <summary>
        /// Only this method opens the database with the Create flag; the read-only and read-write
        /// connections used elsewhere do not pass it.
        /// </summary>
        public void Initialize(bool resetDoNotPurgeCounts = false)
        {
            SQLiteConnection sqliteConnection = null;
            try
            {
                sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);

                // The database-wide settings are issued before any CREATE TABLE statement, each
                // run through ExecuteScalar<int>.
                sqliteConnection.CreateCommand(SqliteCommandStrings.EnableFullAutoVacuum).ExecuteScalar<int>();                                    
                sqliteConnection.CreateCommand(SqliteCommandStrings.EnableWalMode).ExecuteScalar<int>();
                sqliteConnection.CreateCommand(SqliteCommandStrings.EnableUtf16Encoding).ExecuteScalar<int>();
                sqliteConnection.CreateCommand(SqliteCommandStrings.EnableForeignKeyConstraints).ExecuteScalar<int>();

                // IF NOT EXISTS keeps existing rows, so running Initialize on an existing database
                // only ensures the schema.
                sqliteConnection.CreateCommand(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.CreateTableQuery).ExecuteScalar<int>();
                sqliteConnection.CreateCommand(CacheRwStrategySqliteQueryProvider.ToBeDeletedFilesSqliteQueries.CreateTableQuery).ExecuteScalar<int>();
                sqliteConnection.CreateCommand(CacheRwStrategySqliteQueryProvider.MetaDataSqliteQueries.CreateTableQuery).ExecuteScalar<int>();
                // When requested, every do_not_purge_count below int.MaxValue returns to 0; rows
                // holding int.MaxValue keep it.
                if (resetDoNotPurgeCounts)
                {
                    sqliteConnection.CreateCommand(CacheRwStrategySqliteQueryProvider.CacheSqliteQueries.ResetDoNotPurgeCountAllQuery).ExecuteScalar<int>();
                }
            }
            catch (Exception ex)
            {
               // The failure is logged and rethrown with the original as the inner exception; the
               // throw also skips starting the flush task below.
               string message = string.Format(CultureInfo.InvariantCulture, "Failed to initialize SQLite CacheRwStrategy: {0}", ex.Message);
               Logger.Instance.LogMessage("Caching", LoggingLevel.Error, ex, message);

                throw new Exception(message, ex);
            }
            finally
            {
                // Runs on both success and failure; the null checks cover GetConnection itself
                // throwing.
                sqliteConnection?.Close();
                sqliteConnection?.Dispose();
            }

            // The flush task starts only once the schema exists; its faults are logged instead of
            // going unobserved.
            this.flushTask = this.FlushTask(this.timerCancellationTokenSource.Token);
            this.flushTask.LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Resets finalFlush to false, then asks the base class for a new flush task.
        /// </summary>
        public void StartCacheFlush()
        {
            this.finalFlush = false;
            this.StartNewFlushTask();
        }

        /// <summary>
        /// Hands off to the base class's Flush with true; no new task is started here.
        /// </summary>
        public void StopCacheFlush()
        {
            this.Flush(true);
        }

        /// <summary>
        /// Loads every CacheEntry row into a list in one pass over a read-only connection.
        /// </summary>
        public List<CacheEntry> ReadAll()
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadOnly))
            {
                return sqliteConnection.Table<CacheEntry>().ToList();
            }
        }

        public IEnumerator<CacheEntry> GetEnumerator()
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadOnly))
            {
                return sqliteConnection.Table<CacheEntry>().GetEnumerator();
            }
        }

        /// <summary>
        /// Looks up the row by primary key and returns null on a miss. On a hit, LastAccessed is
        /// set to DateTimeOffset.Now on the returned object, and the same time is queued as a
        /// separate write rather than saved through this read-only connection.
        /// </summary>
        public CacheEntry Read(string keyString)
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadOnly))
            {
                CacheEntry cacheEntry = sqliteConnection.Find<CacheEntry>(keyString);
                if (cacheEntry != null)
                {
                    cacheEntry.LastAccessed = DateTimeOffset.Now;
                    this.UpdateLastAccessTime(cacheEntry.KeyString, cacheEntry.LastAccessed);
                }

                return cacheEntry;
            }
        }

        /// <summary>
        /// Null is ignored. The insert-or-replace command overwrites an existing row with the same
        /// key instead of adding a second one.
        /// </summary>
        public void AddOrUpdate(CacheEntry cacheEntry)
        {
            if (cacheEntry != null)
            {
                var cmd = new CacheRwSqliteInsertOrReplaceCommand<CacheEntry>(cacheEntry);
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Null is ignored; otherwise the entry is wrapped in its own command type and queued.
        /// </summary>
        public void MakeItCurrent(CacheEntry cacheEntry)
        {
            if (cacheEntry != null)
            {
                var cmd = new CacheRwSqliteMakeItCurrentCacheEntry(cacheEntry);
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Unlike the list overload, the key is queued without any null or blank check.
        /// </summary>
        public void Delete(string keyString)
        {
            var cmd = new CacheRwSqliteDeleteCommand<CacheEntry>(keyString);
            this.Enqueue(cmd);
        }

        /// <summary>
        /// A null or empty list queues nothing; otherwise all keys go into one command.
        /// </summary>
        public void Delete(List<string> cacheKeyList)
        {
            if (cacheKeyList != null && cacheKeyList.Count > 0)
            {
                var cmd = new CacheRwSqliteDeleteBunchCacheEntry(cacheKeyList);
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Runs immediately on its own connection instead of going through Enqueue.
        /// </summary>
        public void DeleteAll()
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadWrite))
            {
                sqliteConnection.DeleteAll<CacheEntry>();
            }
        }

        /// <summary>
        /// Queued like the other single-key writes; the key is not checked here.
        /// </summary>
        public void IncrementDoNotPurgeCount(string keyString)
        {
            var cmd = new CacheRwSqliteIncrementDoNotPurgeCountCacheEntry(keyString);
            this.Enqueue(cmd);
        }

        public void DecrementDoNotPurgeCount(string keyString)
        {
            var cmd = new CacheRwSqliteDecrementDoNotPurgeCountCacheEntry(keyString);
            this.Enqueue(cmd);
        }

        /// <summary>
        /// Used by Read to persist the new access time through the same queue as the other writes.
        /// </summary>
        private void UpdateLastAccessTime(string keyString, DateTimeOffset lastAccessTime)
        {
            var cmd = new CacheRwSqliteUpdateLastAccessTimeCacheEntry(keyString, lastAccessTime);
            this.Enqueue(cmd);
        }

        #region ToBeDeletedFiles

        /// <summary>
        /// Row type for the FilesToDelete table, with file_path mapped as the primary key.
        /// </summary>
        [Table("FilesToDelete")]
        public sealed class FileToDelete
        {
            [PrimaryKey]
            [Column("file_path")]
            public string FilePath { get; set; }
        }

        /// <summary>
        /// Returns only the paths, in a new list.
        /// </summary>
        public List<string> ToBeDeletedFilesReadAll()
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadOnly))
            {
                return sqliteConnection.Table<FileToDelete>().Select(f => f.FilePath).ToList();
            }
        }

        /// <summary>
        /// Blank names are ignored; a single path is queued as an insert-or-replace of one
        /// FileToDelete row.
        /// </summary>
        public void ToBeDeletedFilesAddOrUpdate(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var cmd = new CacheRwSqliteInsertOrReplaceCommand<FileToDelete>(new FileToDelete() { FilePath = fileName });
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// A null or empty list queues nothing; otherwise all names go into one command.
        /// </summary>
        public void ToBeDeletedFilesAddOrUpdate(List<string> fileNames)
        {
            if (fileNames != null && fileNames.Count > 0)
            {
                var cmd = new CacheRwSqliteAddOrUpdateBunchFilesToDelete(fileNames);
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Blank names are ignored.
        /// </summary>
        public void ToBeDeletedFilesDelete(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var cmd = new CacheRwSqliteDeleteCommand<FileToDelete>(fileName);
                this.Enqueue(cmd);
            }
        }

        public void ToBeDeletedFilesDelete(List<string> fileNames)
        {
            if (fileNames != null && fileNames.Count > 0)
            {
                var cmd = new CacheRwSqliteDeleteBunchFilesToDelete(fileNames);
                this.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Runs immediately, like DeleteAll, rather than being queued.
        /// </summary>
        public void ToBeDeletedFilesDeleteAll()
        {
            using (SQLiteConnection sqliteConnection = this.sqlitePlatformStrategy.GetConnection(this.sqliteDbPath, SQLiteOpenFlags.ReadWrite))
            {
                sqliteConnection.DeleteAll<FileToDelete>();
            }
        }

        #endregion ToBeDeletedFiles
    }
}
