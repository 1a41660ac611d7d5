using System;
using SQLite;

namespace Shared.Core.Infrastructure.Sqlite
{
    abstract class SqliteCommandBase
    {
        /// <summary>
        /// Payload for Execute: the entity for insert-or-replace, the key for delete, and null for
        /// delete-all. Every subclass here sets myParams to null.
        /// </summary>
        protected object myObject;
        protected object[] myParams;
        protected Type myTableType;

        public abstract void Execute(SQLiteConnection conn);
    }

    class SqliteInsertOrReplaceCommand<T> : SqliteCommandBase
    {
        public SqliteInsertOrReplaceCommand(T entry)
        {
            this.myObject = entry;
            this.myTableType = typeof(T);
            this.myParams = null;
        }
        public override void Execute(SQLiteConnection conn)
        {
            conn.InsertOrReplace(this.myObject, this.myTableType);
        }
    }

    class SqliteDeleteCommand<T> : SqliteCommandBase
    {
        /// <summary>
        /// The key is bound as a parameter against the table's primary-key column, so it must match
        /// that column's stored value.
        /// </summary>
        public SqliteDeleteCommand(string keyString)
        {
            this.myObject = keyString;
            this.myTableType = typeof(T);
            this.myParams = null;
        }
        public override void Execute(SQLiteConnection conn)
        {
            conn.Delete(this.myObject, this.myTableType);
        }
    }
    class SqliteDeleteAllCommand<T> : SqliteCommandBase
    {
        public SqliteDeleteAllCommand()
        {
            this.myObject = null;
            this.myTableType = typeof(T);
            this.myParams = null;
        }
        public override void Execute(SQLiteConnection conn)
        {
            conn.DeleteAll(this.myTableType);
        }
    }

    public struct SqliteCommandStrings
    {
        public static readonly string EnableWalMode = "PRAGMA journal_mode = WAL;";

        public static readonly string EnableIncrementalAutoVacuum = "PRAGMA auto_vacuum = incremental;";

        public static readonly string EnableFullAutoVacuum = "PRAGMA auto_vacuum = full;";

        public static readonly string DisableAutoVacuum = "PRAGMA auto_vacuum = none;";

        public static readonly string EnableUtf16Encoding = "PRAGMA encoding = \"UTF-16\";";

        public static readonly string EnableForeignKeyConstraints = "PRAGMA foreign_keys = true;";

        public static readonly string RunVacuum = "VACUUM;";

        public static readonly string RunIncrementalVacuum = "PRAGMA incremental_vacuum();";

        public static readonly string BeginTransactionQuery = "BEGIN TRANSACTION;";

        public static readonly string EndTransactionQuery = "END TRANSACTION;";
    }
}
