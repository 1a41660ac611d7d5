/*
 * Provides typed CRUD access to one SQLite table, opening a fresh connection from the platform
 * strategy for every call and disposing it before returning. Only SQLiteException is caught: it is
 * logged under the "SQLite" tag and turned into false or a null result, while any other exception
 * reaches the caller. CreateTable is the only method that opens with the strategy's default flags,
 * which include Create; every other method opens ReadWrite or ReadOnly without Create, so for a
 * database file that does not exist yet CreateTable must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Sqlite
{
    public class SqliteDatabase<TableType, KeyType> : IDatabaseTable<TableType, KeyType> where TableType : class, IDatabaseModel<KeyType>, new()
    {
        private readonly string dbPath;
        private readonly ISqlitePlatformStrategy sqlitePlatformStrategy;

        public SqliteDatabase(ISqlitePlatformStrategy sqlitePlatformStrategy, string dbPath)
        {
            this.sqlitePlatformStrategy = sqlitePlatformStrategy;
            this.dbPath = dbPath;
        }

        public bool CreateTable()
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath))
                {
                    conn.CreateCommand(SqliteCommandStrings.EnableFullAutoVacuum).ExecuteScalar<int>();
                    conn.CreateCommand(SqliteCommandStrings.EnableWalMode).ExecuteScalar<int>();
                    conn.CreateCommand(SqliteCommandStrings.EnableUtf16Encoding).ExecuteScalar<int>();
                    conn.CreateCommand(SqliteCommandStrings.EnableForeignKeyConstraints).ExecuteScalar<int>();
                    // Creates the table only if it is missing, so calling CreateTable again on an
                    // existing database also returns true.
                    conn.CreateTable<TableType>();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool Insert(TableType model)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    // A primary-key or unique conflict raises SQLiteException, so a duplicate key
                    // yields false rather than overwriting; InsertOrReplace is the overwrite path.
                    conn.Insert(model);
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool InsertOrReplace(TableType model)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    conn.InsertOrReplace(model);
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public List<TableType> Select()
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadOnly))
                {
                    // An empty table gives an empty list; null is returned only when the query
                    // fails.
                    return conn.Table<TableType>().ToList();
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return null;
            }
        }

        public bool Update(TableType model)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    // The affected-row count is discarded, so true means the statement ran without
                    // error, not that a row with the model's key existed.
                    conn.Update(model);
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool Remove(KeyType primaryKey)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    // Deleting a key that has no row is not an error and still returns true.
                    conn.Delete<TableType>(primaryKey);
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool Remove(TableType model)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    conn.Delete(model);
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool RemoveAll()
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadWrite))
                {
                    conn.DeleteAll<TableType>();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                return false;
            }
        }

        public bool Select(KeyType primaryKey, out TableType result)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadOnly))
                {
                    // The SQL is built from the CLR type name and a column named Id rather than
                    // from the connection's table mapping. A missing row still returns true with
                    // result null, so callers must check result as well as the return value.
                    var tableName = typeof(TableType).Name;
                    result = conn.Query<TableType>("SELECT * FROM " + tableName + " Where Id=?", new object[] { primaryKey }).ToList().FirstOrDefault();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                result = null;
                return false;
            }
        }

        public bool SelectWhere<IndexerType>(string indexerFieldName, IndexerType value, out List<TableType> result)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadOnly))
                {
                    var tableName = typeof(TableType).Name;
                    // The field name goes through QuoteIdentifier and the value is bound as a
                    // parameter, so neither is spliced into the SQL as raw text; an unknown column
                    // raises SQLiteException and returns false.
                    result = conn.Query<TableType>("SELECT * FROM " + tableName + " Where " + QuoteIdentifier(indexerFieldName) + "=?", new object[] { value }).ToList();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                result = null;
                return false;
            }
        }

        public bool SelectWhere<IndexerType>(string indexerFieldName, IndexerType value, out TableType result)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadOnly))
                {
                    var tableName = typeof(TableType).Name;
                    // Single-row variant: takes the first match in SQLite's row order, which is
                    // unspecified without ORDER BY, and yields null with true when nothing
                    // matches.
                    result = conn.Query<TableType>("SELECT * FROM " + tableName + " Where " + QuoteIdentifier(indexerFieldName) + "=?", new object[] { value }).FirstOrDefault();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                result = default(TableType);
                return false;
            }
        }

        public bool CustomQuery(string query, object[] paramaters, out List<TableType> result)
        {
            try
            {
                using (var conn = sqlitePlatformStrategy.GetConnection(dbPath, SQLiteOpenFlags.ReadOnly))
                {
                    // The query text runs as given, with paramaters bound to its ? placeholders in
                    // order; the connection is read-only, so statements that write fail with
                    // SQLiteException and return false.
                    result = conn.Query<TableType>(query, paramaters).ToList();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex.Message);
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Wraps an identifier in double quotes and doubles any embedded quote, e.g. my"col becomes
        /// "my""col"; null becomes an empty quoted identifier "".
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "\"" + (identifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
