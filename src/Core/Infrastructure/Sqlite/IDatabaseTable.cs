/*
 * Declares table operations over a row type TableType with keys of type KeyType. Most of these
 * operations report success as a bool.
 */
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Sqlite 
{
    public interface IDatabaseTable<TableType, KeyType>
    {
        bool CreateTable();
        bool Insert(TableType model);
        bool InsertOrReplace(TableType model);
        List<TableType> Select();
        bool Update(TableType model);
        bool Remove(KeyType primaryKey);
        bool Remove(TableType model);
        bool RemoveAll();
        /// <summary>
        /// Lookups that can miss return a bool and hand back rows through out parameters.
        /// SelectWhere is overloaded on its out type, giving either a list or a single row.
        /// </summary>
        bool Select(KeyType primaryKey, out TableType result);
        bool SelectWhere<U>(string indexer, U value, out List<TableType> result);
        bool SelectWhere<U>(string indexer, U value, out TableType result);
        bool CustomQuery(string query, object[] paramaters, out List<TableType> result);
    }
}
