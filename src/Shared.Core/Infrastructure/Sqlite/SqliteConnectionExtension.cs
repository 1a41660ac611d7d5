/*
 * Supplies delete operations keyed by a runtime Type instead of a generic argument, resolving the
 * table name and primary-key column from the connection's mapping and returning the affected-row
 * count.
 */
using System;
using System.Globalization;
using SQLite;

namespace Shared.Core.Infrastructure.Sqlite
{
    static class SqliteConnectionExtension
    {
        public static int Delete(this SQLiteConnection myThis, object primaryKey, Type tableType)
        {
            var map = myThis.GetMapping(tableType);
            var pk = map.PK;
            if (pk == null)
            {
                throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");
            }
            // Names are double-quoted and the key is bound to the ? parameter; a key with no
            // matching row deletes nothing and returns 0.
            string q = string.Format(CultureInfo.InvariantCulture, "delete from \"{0}\" where \"{1}\" = ?", map.TableName, pk.Name);
            return myThis.Execute(q, primaryKey);
        }

        public static int DeleteAll(this SQLiteConnection myThis, Type tableType)
        {
            var query = string.Format(CultureInfo.InvariantCulture, "delete from \"{0}\"", myThis.GetMapping(tableType).TableName);
            return myThis.Execute(query);
        }
    }
}
